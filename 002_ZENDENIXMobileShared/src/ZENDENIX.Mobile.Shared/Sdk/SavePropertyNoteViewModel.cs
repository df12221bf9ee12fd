using System.Runtime.Serialization;

namespace ZENDENIX.Mobile.Shared.Sdk
{
    /// <summary>
    /// NoteId is a non-nullable int, so a model that was never filled in reads as 0.
    /// </summary>
    [DataContract(Namespace = "http://www.propertydata.example/Services/")]
    public class SavePropertyNoteViewModel
    {
        /// <summary>
        /// The auto-generated Note ID.
        /// </summary>
        [DataMember]
        public int NoteId { get; set; }

        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            return "SavePropertyNoteViewModel { NoteId: " + this.NoteId.ToString() + " }";
        }
    }
}
