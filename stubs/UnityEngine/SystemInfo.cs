// Stand-in for Unity's SystemInfo (Unity 4), written from this game's calls; not Unity's code.
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	/// <summary>What this machine is; no graphics device here, so those read as none.</summary>
	public static class SystemInfo
	{
		/// <summary>A hex hash of this machine's and user's names, the same on every run.</summary>
		public static string deviceUniqueIdentifier => Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName))).ToLowerInvariant();
		public static string deviceModel => Environment.MachineName;
		public static string operatingSystem => RuntimeInformation.OSDescription;
		public static int processorCount => Environment.ProcessorCount;
		public static string processorType => RuntimeInformation.ProcessArchitecture.ToString();

		/// <summary>Memory in MB.</summary>
		public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes >> 20);

		public static int graphicsDeviceID => 0;
		public static string graphicsDeviceName => "none";
		public static int graphicsDeviceVendorID => 0;
		public static string graphicsDeviceVendor => "none";
		public static string graphicsDeviceVersion => "none";
		public static int graphicsMemorySize => 0;
		public static int graphicsPixelFillrate => 0;
		public static int graphicsShaderLevel => 0;
		public static int maxTextureSize => 0;
		public static bool npotSupport => false;
		public static int supportedRenderTargetCount => 0;
		public static bool supports3DTextures => false;
		public static bool supportsAccelerometer => false;
		public static bool supportsComputeShaders => false;
		public static bool supportsGyroscope => false;
		public static bool supportsImageEffects => false;
		public static bool supportsInstancing => false;
		public static bool supportsLocationService => false;
		public static bool supportsRenderTextures => false;
		public static bool supportsShadows => false;
		public static bool supportsVertexPrograms => false;
		public static bool supportsVibration => false;
	}
}
