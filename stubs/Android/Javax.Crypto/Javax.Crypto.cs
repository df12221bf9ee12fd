// Stand-in for Javax.Crypto (Mono.Android): AES keys made by KeyGenerator into the in-memory
// key store, and a Cipher doing AES/CBC/PKCS7 with them.
using System;
using System.Security.Cryptography;
using Java.Security;
using Java.Security.Spec;

namespace Javax.Crypto
{
    public partial interface ISecretKey : IKey
    {
    }

    public enum CipherMode
    {
        EncryptMode = 1,
        DecryptMode = 2
    }

    internal sealed class SecretKey : Java.Lang.Object, ISecretKey
    {
        public SecretKey(string algorithm, byte[] material)
        {
            Algorithm = algorithm;
            Material = material;
        }

        public string Algorithm { get; }
        public byte[] Material { get; }
    }

    public partial class KeyGenerator : Java.Lang.Object
    {
        private readonly string algorithm;
        private readonly string provider;
        private string alias;
        private int keySize = 256;

        private KeyGenerator(string algorithm, string provider)
        {
            this.algorithm = algorithm;
            this.provider = provider;
        }

        public static KeyGenerator GetInstance(string algorithm, string provider)
        {
            // Any algorithm but AES throws here, unlike Java's KeyGenerator, which also makes HMAC
            // and other keys.
            if (!string.Equals(algorithm, "AES", StringComparison.OrdinalIgnoreCase))
            {
                throw new NoSuchAlgorithmException(algorithm);
            }
            return new KeyGenerator(algorithm, provider);
        }

        public static KeyGenerator GetInstance(string algorithm) => GetInstance(algorithm, null);

        public void Init(int keySize)
        {
            this.keySize = keySize;
        }

        // A key for the key store is named by its spec's alias.
        public void Init(IAlgorithmParameterSpec spec)
        {
            // Only the alias is read. The spec's key size, purposes, block modes and paddings are
            // dropped, though Android's key store records them and enforces them when the key is
            // used.
            alias = (spec as Android.Security.Keystore.KeyGenParameterSpec)?.KeystoreAlias;
        }

        public ISecretKey GenerateKey()
        {
            byte[] material = RandomNumberGenerator.GetBytes(keySize / 8);
            SecretKey key = new SecretKey(algorithm, material);
            if (provider == "AndroidKeyStore" && alias != null)
            {
                KeyStore.Store(provider, alias, key);
            }
            return key;
        }
    }

    public partial class Cipher : Java.Lang.Object
    {
        private readonly string transformation;
        private CipherMode mode;
        private byte[] key;
        private byte[] iv;

        private Cipher(string transformation)
        {
            this.transformation = transformation;
        }

        public string Algorithm => transformation;

        public static Cipher GetInstance(string transformation)
        {
            string[] parts = (transformation ?? string.Empty).Split('/');
            // Only AES with CBC or no mode is accepted, and the padding part is never read, so
            // DoFinal always pads with PKCS7. Java's Cipher offers other modes and takes plain
            // "AES" as ECB, not CBC.
            if (!string.Equals(parts[0], "AES", StringComparison.OrdinalIgnoreCase)
                || (parts.Length > 1 && !string.Equals(parts[1], "CBC", StringComparison.OrdinalIgnoreCase)))
            {
                throw new NoSuchAlgorithmException("Cannot find any provider supporting " + transformation);
            }
            return new Cipher(transformation);
        }

        public void Init(CipherMode opmode, IKey key)
        {
            Init(opmode, key, null);
        }

        public void Init(CipherMode opmode, IKey key, IAlgorithmParameterSpec @params)
        {
            if (!(key is SecretKey secret))
            {
                throw new InvalidKeyException("no key");
            }
            mode = opmode;
            this.key = secret.Material;
            if (@params is Spec.IvParameterSpec ivSpec)
            {
                iv = ivSpec.GetIV();
            }
            else if (opmode == CipherMode.EncryptMode)
            {
                iv = RandomNumberGenerator.GetBytes(16);
            }
            else
            {
                throw new InvalidKeyException("IV required when decrypting");
            }
        }

        public byte[] GetIV() => iv == null ? null : (byte[])iv.Clone();

        public byte[] DoFinal(byte[] input)
        {
            if (key == null)
            {
                throw new Java.Lang.IllegalStateException("Cipher not initialized");
            }
            using (Aes aes = Aes.Create())
            {
                aes.Key = key;
                try
                {
                    return mode == CipherMode.EncryptMode
                        ? aes.EncryptCbc(input, iv, PaddingMode.PKCS7)
                        : aes.DecryptCbc(input, iv, PaddingMode.PKCS7);
                }
                catch (CryptographicException e)
                {
                    throw new BadPaddingException(e.Message);
                }
            }
        }
    }

    public partial class BadPaddingException : GeneralSecurityException
    {
        public BadPaddingException() { }
        public BadPaddingException(string message) : base(message) { }
    }
}

namespace Javax.Crypto.Spec
{
    public partial class IvParameterSpec : Java.Lang.Object, IAlgorithmParameterSpec
    {
        private readonly byte[] iv;

        public IvParameterSpec(byte[] iv)
        {
            this.iv = (byte[])iv.Clone();
        }

        public byte[] GetIV() => (byte[])iv.Clone();
    }
}
