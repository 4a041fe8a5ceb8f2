/*
 * Produces a persistent device id on Android and derives a stable rollout group from it.
 * GetOrGeneratePersistentId reads an AES-encrypted id file from external storage, then from
 * internal storage, and generates and saves a new GUID when neither file exists. On any failure it
 * falls back to the Android settings id or a fresh GUID and tries to save that. GetRolloutGroup
 * hashes the resulting id into 0..99. The JNI calls need the Unity main thread.
 */
using System.IO;

using UnityEngine;
using TelmeVan.Cryptography;
using System;
using System.Security.Cryptography;
using System.Text;
using System.Security.Cryptography.X509Certificates;

namespace com.pellano.slingo.utils
{
    public class SystemUtils
    {
        /// <summary>
        /// The same static key encrypts and decrypts the id files, so changing it makes existing
        /// files undecryptable and sends GetOrGeneratePersistentId into its fallback path.
        /// </summary>
        static byte[] deviceIdEncKey = new byte[32];

        /// <summary>
        /// Much be called from Unity thread
        /// </summary>
        /// <returns></returns>
        public static string TryGetAndroidId()
        {
            // Goes from UnityPlayer's current activity to its content resolver and reads
            // Settings.Secure ANDROID_ID through JNI.
            AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject playerActivityContext = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
			AndroidJavaObject temp = playerActivityContext.Call<AndroidJavaObject>("getContentResolver");
            AndroidJavaClass settingsSecureClass = new AndroidJavaClass("android.provider.Settings$Secure");
            string CONST_ANDROID_ID = settingsSecureClass.GetStatic<string>("ANDROID_ID");
            string android_id = settingsSecureClass.CallStatic<string>("getString", temp, CONST_ANDROID_ID);

            // Returns null when the id is missing or equals one fixed value, so callers fall back
            // to a GUID.
            if (android_id != null && android_id != "9774d56d682e549c")
            {
                return android_id;
            }
            return null;
        }

        public static void WriteAndroidIdToStorage(string uid, string externalStoragePath, string internalStoragePath)
        {
            try
            {
                // Creates the external folder first. Only UnauthorizedAccessException switches the
                // write to the internal path; any other error reaches the caller.
                if (!System.IO.Directory.Exists(Path.GetDirectoryName(externalStoragePath)))
                {
                    System.IO.Directory.CreateDirectory(Path.GetDirectoryName(externalStoragePath));
                }

                File.WriteAllText(externalStoragePath, EncryptUtils.EncryptTextAES(uid, deviceIdEncKey, null));

            }
            catch (UnauthorizedAccessException)
            {
                File.WriteAllText(internalStoragePath, EncryptUtils.EncryptTextAES(uid, deviceIdEncKey, null));
            }
        }

        /// <summary>
        /// Persistent unique ID. Isn't not guaranteed to be unique.
        /// </summary>
        /// <returns></returns>
        public static string GetOrGeneratePersistentId()
        {
            string androidId = string.Empty;

            // Used as the external root when the JNI lookup of the external storage directory
            // throws.
            string sdCardPath = "/sdcard";
            try
            {
                AndroidJavaClass jc = new AndroidJavaClass("android.os.Environment");
                AndroidJavaObject path = jc.CallStatic<AndroidJavaObject>("getExternalStorageDirectory");
                sdCardPath = path.Call<string>("getAbsolutePath");
            }
            catch (Exception) { }

            string externalUniqueFilePath = FileUtils.CombinePath(sdCardPath, @"com.dalralix.slingo", "id");
            string internalUniqueFilePath = Path.Combine(Application.persistentDataPath, "id");

            try
            {
                // The external file takes priority over the internal one, and a new GUID is
                // generated and saved only when neither exists.
                if (File.Exists(externalUniqueFilePath))
                {
                    androidId = EncryptUtils.DecryptTextAES(File.ReadAllText(externalUniqueFilePath), deviceIdEncKey);
                }
                else if (File.Exists(internalUniqueFilePath))
                {
                    androidId = EncryptUtils.DecryptTextAES(File.ReadAllText(internalUniqueFilePath), deviceIdEncKey);
                }
                else
                {
                    androidId = System.Guid.NewGuid().ToString();
                    WriteAndroidIdToStorage(androidId, externalUniqueFilePath, internalUniqueFilePath);
                }
            }
            catch (Exception)
            {
                // Any read, decrypt or write failure above ends up here, including a failed save
                // of a just-generated GUID. That GUID is then replaced by the Android id when one
                // is available.
                androidId = TryGetAndroidId();
                if (string.IsNullOrEmpty(androidId))
                {
                    androidId = System.Guid.NewGuid().ToString();
                }

			    try
			    {
				    // Save errors are ignored here so an id is still returned.
				    WriteAndroidIdToStorage(androidId, externalUniqueFilePath, internalUniqueFilePath);
			    }
			    catch (Exception)
			    {
			    }
            }
            return androidId;
        }

        /// <summary>
        /// Generates a value between 0-99 used for rollout groups of users.
        /// Use the array of digits for bitwise checks for user groups
        /// </summary>
        /// <returns></returns>
        public static int GetRolloutGroup()
        {
            string persistentId = GetOrGeneratePersistentId();
            byte[] hash;
            using (MD5 md5 = MD5.Create())
            {
                hash = md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(persistentId));
            }

            // Takes the first two MD5 bytes as a big-endian 16-bit value and reduces it mod 100,
            // so bytes 0x01 and 0x2C give 300 and group 0. The same id always lands in the same
            // group.
            int rollout = (hash[0] << 8 | hash[1]) % 100;
            return rollout;
        }

        /// <summary>
        /// Always returns android.
        /// </summary>
        public static string GetPlatformString()
        {
            string platform = string.Empty;
            platform = "android";
            return platform;
        }
    }
}
