// Stand-in for Android.Security.Keystore (Mono.Android): the spec of a key made in the in-memory "AndroidKeyStore"
// (Javax.Crypto.KeyGenerator reads its KeystoreAlias), the key properties and UserNotAuthenticatedException.
using System;
using Java.Security;
using Java.Security.Spec;

namespace Android.Security.Keystore
{
    [Flags]
    public enum KeyStorePurpose
    {
        Encrypt = 1,
        Decrypt = 2,
        Sign = 4,
        Verify = 8,
    }

    public abstract partial class KeyProperties : Java.Lang.Object
    {
        public const string KeyAlgorithmAes = "AES";
        public const string BlockModeCbc = "CBC";
        public const string EncryptionPaddingPkcs7 = "PKCS7Padding";
    }

    public sealed partial class KeyGenParameterSpec : Java.Lang.Object, IAlgorithmParameterSpec
    {
        private KeyGenParameterSpec(Builder builder)
        {
            KeystoreAlias = builder.Alias;
            Purposes = builder.Purposes;
            blockModes = builder.BlockModes;
            encryptionPaddings = builder.EncryptionPaddings;
            IsUserAuthenticationRequired = builder.UserAuthenticationRequired;
        }

        private readonly string[] blockModes;
        private readonly string[] encryptionPaddings;

        public string KeystoreAlias { get; }
        public KeyStorePurpose Purposes { get; }
        public bool IsUserAuthenticationRequired { get; }

        public string[] GetBlockModes() => (string[])blockModes.Clone();
        public string[] GetEncryptionPaddings() => (string[])encryptionPaddings.Clone();

        public sealed partial class Builder : Java.Lang.Object
        {
            public Builder(string keystoreAlias, KeyStorePurpose purposes)
            {
                // A null alias also gives IllegalArgumentException here, where Android throws
                // NullPointerException.
                if (string.IsNullOrEmpty(keystoreAlias))
                {
                    throw new Java.Lang.IllegalArgumentException("keystoreAlias must not be empty");
                }
                Alias = keystoreAlias;
                Purposes = purposes;
            }

            internal string Alias { get; }
            internal KeyStorePurpose Purposes { get; }
            internal string[] BlockModes { get; private set; } = new string[0];
            internal string[] EncryptionPaddings { get; private set; } = new string[0];
            internal bool UserAuthenticationRequired { get; private set; }

            public Builder SetBlockModes(params string[] blockModes)
            {
                // The caller's array is kept uncopied through Build, so later changes to it alter
                // the spec. Android copies it.
                BlockModes = blockModes ?? new string[0];
                return this;
            }

            public Builder SetEncryptionPaddings(params string[] paddings)
            {
                EncryptionPaddings = paddings ?? new string[0];
                return this;
            }

            public Builder SetUserAuthenticationRequired(bool required)
            {
                UserAuthenticationRequired = required;
                return this;
            }

            public KeyGenParameterSpec Build() => new KeyGenParameterSpec(this);
        }
    }

    public partial class UserNotAuthenticatedException : InvalidKeyException
    {
        public UserNotAuthenticatedException() { }
        public UserNotAuthenticatedException(string message) : base(message) { }
    }
}
