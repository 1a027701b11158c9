using System;
using System.Runtime.InteropServices;
using System.Globalization;

namespace PeldeLia
{
	/// <summary>
	/// Lee la información de la unidad
	/// </summary>
	public class HDId
	{
		/// <summary>
		/// Flags de la unidad
		/// </summary>
		[Flags]
		public enum FileSystemFeature : uint
		{
			/// <summary>
			/// The file system supports case-sensitive file names.
			/// </summary>
			CaseSensitiveSearch = 1,

			/// <summary>
			/// The file system preserves the case of file names when it places a name on disk.
			/// </summary>
			CasePreservedNames = 2,

			/// <summary>
			/// The file system supports Unicode in file names as they appear on disk.
			/// </summary>
			UnicodeOnDisk = 4,

			/// <summary>
			/// The file system preserves and enforces access control lists (ACL).
			/// </summary>
			PersistentACLS = 8,

			/// <summary>
			/// The file system supports file-based compression.
			/// </summary>
			FileCompression = 0x10,

			/// <summary>
			/// The file system supports disk quotas.
			/// </summary>
			VolumeQuotas = 0x20,

			/// <summary>
			/// The file system supports sparse files.
			/// </summary>
			SupportsSparseFiles = 0x40,

			/// <summary>
			/// The file system supports re-parse points.
			/// </summary>
			SupportsReparsePoints = 0x80,

			/// <summary>
			/// The specified volume is a compressed volume, for example, a DoubleSpace volume.
			/// </summary>
			VolumeIsCompressed = 0x8000,

			/// <summary>
			/// The file system supports object identifiers.
			/// </summary>
			SupportsObjectIDs = 0x10000,

			/// <summary>
			/// The file system supports the Encrypted File System (EFS).
			/// </summary>
			SupportsEncryption = 0x20000,

			/// <summary>
			/// The file system supports named streams.
			/// </summary>
			NamedStreams = 0x40000,

			/// <summary>
			/// The specified volume is read-only.
			/// </summary>
			ReadOnlyVolume = 0x80000,

			/// <summary>
			/// The volume supports a single sequential write.
			/// </summary>
			SequentialWriteOnce = 0x100000,

			/// <summary>
			/// The volume supports transactions.
			/// </summary>
			SupportsTransactions = 0x200000,
		}

		/// <summary>
		/// Load the volume of a drive
		/// </summary>
        [DllImport("Kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
		private static extern bool GetVolumeInformation(
			string RootPathName,
			System.Text.StringBuilder VolumeNameBuffer,
			int VolumeNameSize,
			out uint VolumeSerialNumber,
			out uint MaximumComponentLength,
			out FileSystemFeature FileSystemFlags,
			System.Text.StringBuilder FileSystemNameBuffer,
			int nFileSystemNameSize);

        /// <summary>
        /// Leer el código identificador al equipo
        /// </summary>
        /// <returns>El código del HD</returns>
        public static string Get()
        {
            // Returns the serial number of the volume that holds the Desktop folder, as
            // hexadecimal text. If that fails, it builds a string from machine data instead.
            try
            {
                // GetPathRoot turns the Desktop path into its drive root, for example "C:\".
                string MyPath = System.IO.Path.GetPathRoot(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop));

                // Both buffers hold 261 characters. Their capacities are passed as the sizes the
                // API may write.
                System.Text.StringBuilder VolumeName = new System.Text.StringBuilder(261);
                System.Text.StringBuilder FileS = new System.Text.StringBuilder(261);

                // Obtenemos la información de la unidad que queremos
                uint result, r;
                FileSystemFeature Flags;
                if (!GetVolumeInformation(Tools.StringToLower(MyPath), VolumeName, VolumeName.Capacity, out result, out r, out Flags, FileS, FileS.Capacity))
                {
                    // The fallback is the machine name, processor count, culture LCID and drive
                    // letters joined together. For example, drives "C:\" and "D:\" add "CD".
                    return System.Environment.MachineName + System.Environment.ProcessorCount + CultureInfo.CurrentCulture.LCID + string.Join("", System.Environment.GetLogicalDrives()).Replace(":\\", "");
                }
                // The serial is formatted as uppercase hex with no padding, so it can be shorter
                // than 8 digits.
                return result.ToString("X");
            }
            catch (Exception e)
            {
                // Any exception is logged, and the same fallback as a failed API call is returned.
                Tools.TrackError("HDId " + e.Message);
                return System.Environment.MachineName + System.Environment.ProcessorCount + CultureInfo.CurrentCulture.LCID + string.Join("", System.Environment.GetLogicalDrives()).Replace(":\\", "");
            }
        }
        /// <summary>
        /// This is the same as Get, except the fallback leaves out the drive letters.
        /// </summary>
        public static string Get3()
        {
            try
            {
                string MyPath = System.IO.Path.GetPathRoot(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop));

                System.Text.StringBuilder VolumeName = new System.Text.StringBuilder(261);
                System.Text.StringBuilder FileS = new System.Text.StringBuilder(261);

                // Obtenemos la información de la unidad que queremos
                uint result, r;
                FileSystemFeature Flags;
                if (!GetVolumeInformation(Tools.StringToLower(MyPath), VolumeName, VolumeName.Capacity, out result, out r, out Flags, FileS, FileS.Capacity))
                {
                    // This fallback is built only from the machine name, processor count and
                    // culture LCID.
                    return System.Environment.MachineName + System.Environment.ProcessorCount + CultureInfo.CurrentCulture.LCID;
                }
                return result.ToString("X");
            }
            catch (Exception e)
            {
                Tools.TrackError("HDId " + e.Message);
                return System.Environment.MachineName + System.Environment.ProcessorCount + CultureInfo.CurrentCulture.LCID;
            }
        }
        /// <summary>
        /// This is the same as Get, but a failed API call and an exception return different
        /// fallback strings.
        /// </summary>
        public static string Get4()
        {
            try
            {
                string MyPath = System.IO.Path.GetPathRoot(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop));

                System.Text.StringBuilder VolumeName = new System.Text.StringBuilder(261);
                System.Text.StringBuilder FileS = new System.Text.StringBuilder(261);

                // Obtenemos la información de la unidad que queremos
                uint result, r;
                FileSystemFeature Flags;
                if (!GetVolumeInformation(Tools.StringToLower(MyPath), VolumeName, VolumeName.Capacity, out result, out r, out Flags, FileS, FileS.Capacity))
                {
                    // When the API call fails, the fallback is Tools.PlatformCode followed by the
                    // machine name.
                    return Tools.PlatformCode + System.Environment.MachineName;
                }
                return result.ToString("X");
            }
            catch (Exception e)
            {
                Tools.TrackError("HDId " + e.Message);
                // When an exception is thrown, the fallback matches Get3, not the failed-call
                // branch above.
                return System.Environment.MachineName + System.Environment.ProcessorCount + CultureInfo.CurrentCulture.LCID;
            }
        }
    }
}
