/*
 * Helpers on SchoolViewModel that choose an attendance-zone place id and list the school's levels
 * as descriptions.
 */
using System;
using System.Collections.Generic;
using ZENDENIX.Mobile.Shared.Sdk;
using ZENDENIX.Mobile.Shared;
using System.Linq;

namespace ZENDENIX.Mobile.Shared
{
    public static class SchoolUtilities
    {
        public static int? SearchPlaceId(this SchoolViewModel school)
        {
            // The high school zone is preferred, then the middle school zone, then the elementary
            // zone; the result is null when none is set.
            return school.HighSchoolAttendanceZonePlaceId ?? school.MiddleSchoolAttendanceZonePlaceId ?? school.ElementarySchoolAttendanceZonePlaceId;
        }

        public static List<string> SchoolLevelDescriptions(this SchoolViewModel school)
        {
            // Enum.GetValues returns the members in ascending value order. The flags Unknown, Any
            // and NotAssigned are skipped.
            return ((SchoolLevelFlag[])Enum.GetValues(typeof(SchoolLevelFlag)))
                        .Where(flag => flag != SchoolLevelFlag.Unknown && flag != SchoolLevelFlag.Any && flag != SchoolLevelFlag.NotAssigned && school.SchoolLevel.HasFlag(flag)).Select(flag => flag.ToDescription()).ToList();
        }
    }
}
