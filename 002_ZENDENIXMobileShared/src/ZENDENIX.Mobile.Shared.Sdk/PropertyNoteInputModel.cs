/*
 * Extends PropertyNoteViewModel with an optional property id, an address and note content held as
 * a string. Its ToString replaces the base one and prints only these three members, not the
 * inherited fields.
 */
using System;

namespace ZENDENIX.Mobile.Shared.Sdk
{
    public class PropertyNoteInputModel : PropertyNoteViewModel
    {
        public Nullable<int> PropertyId { get; set; }

        public string PropertyAddress { get; set; }

        public string NoteBinary { get; set; }

        public override string ToString()
        {
            return $"PropertyNoteInputModel {{ PropertyId: {PropertyId}, PropertyAddress: {PropertyAddress}, NoteBinary: {NoteBinary} }}";
        }
    }
}
