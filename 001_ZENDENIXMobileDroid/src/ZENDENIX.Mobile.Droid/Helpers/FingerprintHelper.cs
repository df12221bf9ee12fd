/*
 * Manages an AES key in the Android keystore that needs user authentication, and uses it to
 * encrypt a string into app settings and decrypt it back. A caller creates the key once with
 * CreateEnrollmentKey, then prepares a cipher with TryInitForEncryption or TryInitForDecryption.
 * That cipher is returned to the caller and also kept in a field, and TryEncrypt and TryDecrypt
 * run on the field, so one of the init methods must come first. Encryption stores the Base64
 * ciphertext and IV through the settings service, and decryption reads that IV back to set up the
 * cipher. Static properties report whether the device and user can use fingerprints at all.
 */
using System;

using Android.Content;
using Android.Hardware.Fingerprints;

using Java.Security;
using Javax.Crypto;
using Javax.Crypto.Spec;

using Android.Security.Keystore;

using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Droid
{
    public class FingerprintHelper
    {
        #region Constants

        /// <summary>
        /// Alias under which the AES key is generated and later looked up in the keystore.
        /// </summary>
        private const string FingerprintCipherAlias = "fingerprint-cipher";
        private const string KeyStoreName = "AndroidKeyStore";
        /// <summary>
        /// Settings keys for the stored ciphertext and IV, both Base64 encoded.
        /// </summary>
        public const string FingerprintContentKey = "FingerprintContent";
        public const string FingerprintIvKey = "FingerprintIv";

        #endregion

        #region Fields

        /// <summary>
        /// Loaded in the constructor, and loaded again by the init methods if its Java handle is no
        /// longer valid.
        /// </summary>
        private KeyStore keyStore;
        /// <summary>
        /// Set by the most recent init call; TryEncrypt and TryDecrypt run in whichever mode that
        /// call chose.
        /// </summary>
        private Cipher cipher;

        private readonly ILoggingService log;
        private readonly ISettingsService settings;

        #endregion

        #region Constructor

        public FingerprintHelper()
        {
            log = ServiceLocator.Get<ILoggingService>();
            settings = ServiceLocator.Get<ISettingsService>();

            InitializeKeystore();
        }

        #region Setup

        /// <summary>
        /// The Android keystore takes no load parameters, so Load is called with null.
        /// </summary>
        void InitializeKeystore()
        {
            keyStore = KeyStore.GetInstance(KeyStoreName);
            keyStore.Load(null);
        }

        #endregion

        #endregion

        #region Cipher

        /// <summary>
        /// Creates a fresh cipher, reloads the keystore once if needed, and initialises the cipher
        /// for encryption with the stored key. An InvalidKeyException, which includes a permanently
        /// invalidated key, returns false without logging. Other errors, including a null cipher
        /// from CreateCipher, are logged and also return false. The out cipher is assigned even
        /// when the result is false.
        /// </summary>
        public bool TryInitForEncryption(out Cipher cipher)
        {
            cipher = this.cipher = CreateCipher();

            if (!keyStore.Handle.IsValid())
            {
                InitializeKeystore();
            }

            if (!keyStore.Handle.IsValid())
            {
                return false;
            }

            try
            {
                cipher.Init(CipherMode.EncryptMode, FingerprintKey);

                return true;
            }
            catch (Java.Security.InvalidKeyException)
            {
                return false;
            }
            catch (Exception e)
            {
                log.Log(new ForensicsException("Unable to initialize cipher for fingerprint encryption.", e));
                return false;
            }
        }

        /// <summary>
        /// Same flow as TryInitForEncryption, but in decrypt mode with the IV read from settings. A
        /// null stored IV makes Convert.FromBase64String throw before Init; the general catch then
        /// logs it and returns false.
        /// </summary>
        public bool TryInitForDecryption(out Cipher cipher)
        {
            cipher = this.cipher = CreateCipher();

            if (!keyStore.Handle.IsValid())
            {
                InitializeKeystore();
            }

            if (!keyStore.Handle.IsValid())
            {
                return false;
            }

            try
            {
                cipher.Init(CipherMode.DecryptMode, FingerprintKey, new IvParameterSpec(Convert.FromBase64String(FingerprintIv)));

                return true;
            }
            catch (Java.Security.InvalidKeyException)
            {
                return false;
            }
            catch (Exception e)
            {
                log.Log(new ForensicsException("Unable to initialize cipher for fingerprint decryption.", e));
                return false;
            }
        }

        /// <summary>
        /// Requests an AES/CBC/PKCS7Padding cipher. If the provider cannot supply one, it logs the
        /// error and returns null instead of throwing.
        /// </summary>
        Cipher CreateCipher()
        {
            try
            {
                return Cipher.GetInstance("{0}/{1}/{2}".WithFormat("AES", "CBC", "PKCS7Padding"));
            }
            catch (Exception e)
            {
                log.Log(new ForensicsException("Unable to get cipher for fingerprint authentication.", e));
                return null;
            }
        }

        /// <summary>
        /// Encrypts the input with the field cipher, which must already be initialised for
        /// encryption, then saves the ciphertext and the cipher's IV to settings. The cipher
        /// creates the IV during encrypt-mode init, so both values must be saved together for a
        /// later decryption to work.
        /// </summary>
        public bool TryEncrypt(string input)
        {
            try
            {
                var encrypted = cipher.DoFinal(input.GetBytes());
                FingerprintContent = Convert.ToBase64String(encrypted);
                FingerprintIv = Convert.ToBase64String(cipher.GetIV());

                return true;
            }
            catch (Java.Security.InvalidKeyException)
            {
                return false;
            }
            catch (Exception e)
            {
                log.Log(new ForensicsException("Unable to encrypt fingerprint input.", e));
                return false;
            }
        }

        /// <summary>
        /// Decrypts the stored ciphertext with the field cipher, which TryInitForDecryption must
        /// already have initialised. A GeneralSecurityException, such as a padding failure caused
        /// by a mismatched key or IV, returns false without logging. On every failure path the
        /// result stays empty.
        /// </summary>
        public bool TryDecrypt(out string result)
        {
            result = string.Empty;

            try
            {
                var decrypted = cipher.DoFinal(Convert.FromBase64String(FingerprintContent));
                result = decrypted.ToStringFromBytes();

                return true;
            }
            catch (Java.Security.InvalidKeyException)
            {
                return false;
            }
            catch (Java.Security.GeneralSecurityException)
            {
                return false;
            }
            catch (Exception e)
            {
                log.Log(new ForensicsException("Unable to decrypt fingerprint input.", e));
                return false;
            }
        }

        #endregion

        /// <summary>
        /// Generates an AES key in the Android keystore under the fixed alias. The key is limited
        /// to CBC mode with PKCS7 padding and can only be used after the user authenticates. An
        /// IllegalStateException returns false without logging; other failures are logged.
        /// </summary>
        public bool CreateEnrollmentKey()
        {
            try
            {
                var keygen = KeyGenerator.GetInstance(KeyProperties.KeyAlgorithmAes, KeyStoreName);

                keygen.Init(new KeyGenParameterSpec.Builder(FingerprintCipherAlias, KeyStorePurpose.Encrypt | KeyStorePurpose.Decrypt)
                    .SetBlockModes(KeyProperties.BlockModeCbc)
                    .SetUserAuthenticationRequired(true)
                    .SetEncryptionPaddings(KeyProperties.EncryptionPaddingPkcs7)
                    .Build());
                keygen.GenerateKey();

                return true;
            }
            catch (Java.Lang.IllegalStateException)
            {
                return false;
            }
            catch (Exception e)
            {
                log.Log(new ForensicsException("Unable to create enrollment key", e));
                return false;
            }
        }

        /// <summary>
        /// True only on API 23 or later, when a fingerprint manager service exists and reports
        /// fingerprint hardware.
        /// </summary>
        public static bool IsFingerprintSupported
        {
            get
            {
                if (DeviceHelper.OSFlavor < Android.OS.BuildVersionCodes.M)
                {
                    return false;
                }

                var fpMan = (FingerprintManager)Android.App.Application.Context.GetSystemService(Context.FingerprintService);

                if (fpMan == null)
                {
                    return false;
                }

                return fpMan.IsHardwareDetected;
            }
        }

        /// <summary>
        /// True only on API 23 or later, when the device has a secure lock screen and at least one
        /// enrolled fingerprint.
        /// </summary>
        public static bool IsFingerprintConfigured
        {
            get
            {
                if (DeviceHelper.OSFlavor < Android.OS.BuildVersionCodes.M)
                {
                    return false;
                }

                var fpMan = (FingerprintManager)Android.App.Application.Context.GetSystemService(Context.FingerprintService);
                var keyguardMan = (Android.App.KeyguardManager)Android.App.Application.Context.GetSystemService(Context.KeyguardService);

                return keyguardMan.IsKeyguardSecure &&
                       fpMan.HasEnrolledFingerprints;
            }
        }

        /// <summary>
        /// Checks whether the key exists and can back a cipher by initialising a throwaway cipher
        /// for encryption. UserNotAuthenticatedException means the key is present but waiting for
        /// authentication, so it counts as configured. That exception derives from
        /// InvalidKeyException, so its catch must stay before that one.
        /// </summary>
        public bool IsFingerprintCipherConfigured
        {
            get
            {
                try
                {
                    CreateCipher().Init(CipherMode.EncryptMode, FingerprintKey);

                    return true;
                }
                catch (Android.Security.Keystore.UserNotAuthenticatedException)
                {
                    return true;
                }
                catch (Java.Security.InvalidKeyException)
                {
                    return false;
                }
                catch (Java.Security.GeneralSecurityException)
                {
                    return false;
                }
                catch (Exception e)
                {
                    log.Log(new ForensicsException("Unable to initialize cipher for fingerprint authentication.", e));
                    return false;
                }
            }
        }

        /// <summary>
        /// Backed by the settings service rather than a field, so the value lasts across instances
        /// of this class.
        /// </summary>
        public string FingerprintContent
        {
            get
            {
                return settings.Get<string>(FingerprintContentKey);
            }
            private set
            {
                settings.Save(FingerprintContentKey, value);
            }
        }

        string FingerprintIv
        {
            get
            {
                return settings.Get<string>(FingerprintIvKey);
            }

            set
            {
                settings.Save(FingerprintIvKey, value);
            }
        }

        /// <summary>
        /// TryInitForDecryption and TryDecrypt need both the ciphertext and the IV to succeed.
        /// </summary>
        public bool IsFingerprintContentAvailable => !string.IsNullOrEmpty(FingerprintContent) && !string.IsNullOrEmpty(FingerprintIv);

        /// <summary>
        /// Returns null when the keystore is not loaded or its handle is invalid. GetKey takes a
        /// null password because the Android keystore does not use one.
        /// </summary>
        protected IKey FingerprintKey
        {
            get
            {
                if (keyStore == null || !keyStore.Handle.IsValid())
                {
                    return null;
                }

                return keyStore.GetKey(FingerprintCipherAlias, null);
            }
        }

        /// <summary>
        /// Empty strings make IsFingerprintContentAvailable false; the key in the keystore stays in
        /// place.
        /// </summary>
        public void ClearFingerprintValues()
        {
            FingerprintContent = string.Empty;
            FingerprintIv = string.Empty;
        }
    }
}
