// Stand-in for UnityEngine.SystemInfo: this machine, with no renderer (no render texture support).
using System;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static class SystemInfo
    {
        public static bool supportsRenderTextures => false;
        public static string deviceName => Environment.MachineName;
        public static string deviceModel => System.Runtime.InteropServices.RuntimeInformation.OSDescription;
        public static string deviceUniqueIdentifier => Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName))).ToLowerInvariant();
    }
}
