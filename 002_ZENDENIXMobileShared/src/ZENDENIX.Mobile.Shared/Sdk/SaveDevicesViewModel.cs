using System;
using System.Runtime.Serialization;

namespace ZENDENIX.Mobile.Shared.Sdk
{
    /// <summary>
    /// Model that is passed to the front end when signing in on a new device.
    /// </summary>
    [DataContract(Namespace = "http://www.propertydata.example/Services/")]
    public class SaveDevicesViewModel
    {
        /// <summary>
        /// Status of the sign-in request.
        /// </summary>
        [DataMember]
        public Nullable<SignInStatus> Status { get; set; }

        /// <summary>
        /// Returns `True` if User is out of Device Slots (ie. has too many Linked Devices) and will need to go into their account to unlink a device before being able to login on the new device.
        /// Else `False`.
        /// </summary>
        [DataMember]
        public bool AreTooManyLinkedDevices { get; set; }

        /// <summary>
        /// Any message to convey to the front-end.
        /// </summary>
        [DataMember]
        public string Message { get; set; }

        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            // Status is nullable, so a response with no status prints an empty value instead of an
            // enum name. AreTooManyLinkedDevices defaults to false and prints "False". Message is
            // appended verbatim, with null becoming empty text.
            return "SaveDevicesViewModel { Status: " + this.Status.ToString() + ", AreTooManyLinkedDevices: " + this.AreTooManyLinkedDevices.ToString() + ", Message: " + Message + " }";
        }
    }
}
