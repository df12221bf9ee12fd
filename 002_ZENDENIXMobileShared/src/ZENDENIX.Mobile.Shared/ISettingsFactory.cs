/*
 * Builds a UserSettings object from a list of UserSettingViewModel entries.
 */
using ZENDENIX.Mobile.Shared.Sdk;
using System.Collections.Generic;

namespace ZENDENIX.Mobile.Shared
{
    public interface ISettingsFactory
    {
        UserSettings Create(List<UserSettingViewModel> settings);
    }
}
