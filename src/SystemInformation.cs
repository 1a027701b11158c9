/*
 * Static helpers for screen geometry, fixed interface sizes and the folders the program writes to.
 * AppFolder, GlobalAppFolder and TempFolder each try candidate directories in order, using
 * TestDir, which creates a directory if needed and writes and deletes a scratch file. The first
 * directory that passes is cached in a static field. If every candidate fails, the collected
 * errors go to Tools.TrackError and the first candidate is cached anyway. Screen helpers pick the
 * monitor that contains a point and fall back to the primary screen.
 */
using System;
using System.Windows.Forms;
using System.Text;
using System.IO;
using System.Runtime.InteropServices;


namespace PeldeLia
{
    public class SystemInformation
    {
        #region Vars
        /// <summary>
        /// Cached folder results. They are null until first read and are never cleared once set.
        /// </summary>
        private static string LocalDir;
        private static string GlobalDir;
        private static string TempDir;
        #endregion

        #region Imports
        /// <summary>
        /// Fills pszPath with the path of a known folder chosen by its CSIDL number. Only
        /// GetSharedDocsFolder calls it.
        /// </summary>
        [DllImport("shell32.dll", EntryPoint = "SHGetFolderPath")]
        private static extern int SHGetFolderPath(IntPtr hwndOwner, int nFolder, IntPtr hToken, uint dwFlags, [Out] StringBuilder pszPath);
        #endregion

        #region Properties
		/// <summary>
		/// Fixed at true, so GetFormBorder returns 6 for any window that is not maximized.
		/// </summary>
		public static bool CustomTitlebar
		{
			get 
			{
                return true;
			}
        }
		public static int BoobySeconds
		{
			get 
			{
                return 90;
			}
        }
        #endregion

        #region Public Methods
		/// <summary>
		/// Asks Windows Forms to close its forms and end the message loops. It returns to the
		/// caller instead of stopping the process at once.
		/// </summary>
		public static void Exit()
		{
			Application.Exit();
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Gives the pointer position in screen coordinates.
        /// </summary>
        public static HCPoint CursorPosition
        {
            get
            {
                return new HCPoint(Cursor.Position);
            }
        }

        /// <summary>
        /// Two pixels taller than Art.PropertyMediumHeight, with a minimum of 20. For example, 15
        /// gives 20 and 24 gives 26.
        /// </summary>
        public static int TitleHeight
        {
            get
            {
                var H = PeldeLia.Utilities.Art.PropertyMediumHeight + 2;
                if (H < 20)
                {
                    return 20;
                }
                return H;
            }
        }

        public static int GetFormBorder(bool IsMaximized)
        {
            if ((CustomTitlebar == false) || (IsMaximized == true))
            {
                return 0;
            }
            return 6;
        }
        public static int FormButtonWidth
        {
            get
            {
                if (Tools.IsRunningOnMac)
                {
                    return 20;
                }
                return 32;
            }
        }
        /// <summary>
        /// Grows with Art.InterfaceSize, and the product is truncated. An InterfaceSize of 10 gives
        /// 12 + 8 = 20, and 11 also gives 20 because 8.8 becomes 8.
        /// </summary>
        public static int VerticalScrollBarWidth
        {
            get
            {
                return (12 + (int)(Utilities.Art.InterfaceSize * .8));
            }
        }
        public static int HorizontalScrollBarHeight
        {
            get
            {
                return (12 + (int)(Utilities.Art.InterfaceSize * .8));
            }
        }

		/// <summary>
		/// Picks the screen under the form's center and returns its working area relative to that
		/// screen's origin.
		/// </summary>
		public static HCRectangle GetWorkingArea(PeldeLia.HCBaseForm CurrentForm)
		{
            // The form's center decides the screen, so a window spanning two monitors uses the one
            // that holds its middle.
            Screen TheScreen = GetScreen(new HCPoint(CurrentForm.Left + (CurrentForm.Width / 2), CurrentForm.Top + (CurrentForm.Height / 2)));
            HCRectangle Base = new HCRectangle(TheScreen.WorkingArea);
            HCRectangle Screen = new HCRectangle(TheScreen.Bounds);
            // Subtracting the screen origin makes the area relative to that screen. A monitor at X
            // 1920 whose working area also starts at 1920 gives X 0.
            Base.X = Base.X - Screen.X;
            Base.Y = Base.Y - Screen.Y;
            return (new HCRectangle(Base.X, Base.Y, Base.Width, Base.Height));
        }

        /// <summary>
        /// Returns the first screen containing the point. If none does, it returns the primary
        /// screen, and if none is marked primary, the first screen.
        /// </summary>
        private static Screen GetScreen(HCPoint CenterPoint)
        {
            System.Drawing.Point ThePoint = CenterPoint.ToWinPoint();
            Screen[] Screens = Screen.AllScreens;
            for (var i = 0; i < Screens.Length; i++)
            {
                if (Screens[i].Bounds.Contains(ThePoint) == true)
                {
                    return Screens[i];
                }
            }
            for (var i = 0; i < Screens.Length; i++)
            {
                if (Screens[i].Primary == true)
                {
                    return Screens[i];
                }
            }
            return Screens[0];
        }

        /// <summary>
        /// Unlike GetWorkingArea, these rectangles stay in virtual-desktop coordinates, in the
        /// order of Screen.AllScreens.
        /// </summary>
        public static HCRectangle[] GetAllWorkingAreas()
        {
            Screen[] Screens = Screen.AllScreens;
            HCRectangle[] Result = new HCRectangle[Screens.Length];
            for (var i = 0; i < Screens.Length; i++)
            {
                Result[i] = new HCRectangle(Screens[i].WorkingArea);
            }
            return Result;
        }

        /// <summary>
        /// Handles pending window messages on the calling thread, so event handlers can run
        /// re-entrantly before it returns.
        /// </summary>
        public static void DoEvents()
        {
            Application.DoEvents();
        }

        public static string ExecutablePath
        {
            get
            {
                return Application.ExecutablePath;
            }
        }

        /// <summary>
        /// Made by replacing every "Documents" in the personal folder path with "Downloads". Unlike
        /// the other folder properties, the result ends with a separator.
        /// </summary>
        public static string DownloadFolder
        {
            get
            {
                var Base = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal).Replace("Documents", "Downloads");
                var a = System.IO.Path.DirectorySeparatorChar;
                return (Base + a);
            }
        }
        public static string MyDocumentsFolder
        {
            get
            {
                return System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            }
        }
        /// <summary>
        /// Candidates in order: the local application data folder, then Local under My Documents,
        /// then Local at the drive root of My Documents.
        /// </summary>
        public static string AppFolder
        {
			get
			{
				if (!string.IsNullOrEmpty(LocalDir))
                {
					return LocalDir;
				}
                var Test = new HCStringBuilder();
                var MyFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
                if (TestDir(MyFolder, Test) == true)
                {
					LocalDir = MyFolder;
					return LocalDir;
				}
                var MyFolder2 = MyDocumentsFolder + System.IO.Path.DirectorySeparatorChar + "Local";
                if (TestDir(MyFolder2, Test) == true)
                {
					LocalDir = MyFolder2;
					return LocalDir;
                }
                var Err = MyDocumentsFolder.IndexOf(':');
                var MyFolder3 = MyDocumentsFolder.Substring(0, Err + 1);
                MyFolder3 += System.IO.Path.DirectorySeparatorChar + "Local";
                if (TestDir(MyFolder3, Test) == true)
                {
					LocalDir = MyFolder3;
					return LocalDir;
				}
                // Later reads return the cached first candidate without testing it again.
                Tools.TrackError("App Folder - All folders failed. " + Test);
				LocalDir = MyFolder;
				return LocalDir;
			}
		}
		/// <summary>
		/// Candidates in order: common application data, then Global under the shared documents
		/// folder, then the shared documents folder itself, then Global at the drive root of My
		/// Documents.
		/// </summary>
		public static string GlobalAppFolder
		{
			get
			{
				if (!string.IsNullOrEmpty(GlobalDir))
                {
					return GlobalDir;
				}
                var Test = new HCStringBuilder();
                var MyFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData);
                if (TestDir(MyFolder, Test) == true)
                {
					GlobalDir = MyFolder;
					return GlobalDir;
                }
                var MyFolder2 = GetSharedDocsFolder() + System.IO.Path.DirectorySeparatorChar + "Global";
                if (TestDir(MyFolder2, Test) == true)
                {
					GlobalDir = MyFolder2;
					return GlobalDir;
                }
                var MyFolder3 = GetSharedDocsFolder();
                if (TestDir(MyFolder3, Test) == true)
                {
					GlobalDir = MyFolder3;
					return GlobalDir;
                }
                var Err = MyDocumentsFolder.IndexOf(':');
                var MyFolder4 = MyDocumentsFolder.Substring(0, Err + 1);
                MyFolder4 += System.IO.Path.DirectorySeparatorChar + "Global";
                if (TestDir(MyFolder4, Test) == true)
                {
					GlobalDir = MyFolder4;
					return GlobalDir;
				}
                Tools.TrackError("Global App Folder - All folders failed. " + Test);
				GlobalDir = MyFolder;
				return GlobalDir;
			}
		}

        /// <summary>
        /// Returns the all-users documents folder. The 260-character buffer matches the Windows
        /// MAX_PATH limit that SHGetFolderPath writes into.
        /// </summary>
        private static string GetSharedDocsFolder()
        {
            var SharedDocumentsPath = new StringBuilder(260);
            var CSIDL_COMMON_DOCUMENTS = 46;

            SHGetFolderPath(IntPtr.Zero, CSIDL_COMMON_DOCUMENTS, IntPtr.Zero, 0, SharedDocumentsPath);

            return SharedDocumentsPath.ToString();
        }

		/// <summary>
		/// Its first candidate, Temp under AppFolder, also resolves and caches AppFolder. The next
		/// candidates are Temp under My Documents and Temp at the drive root of My Documents.
		/// </summary>
		public static string TempFolder
		{
			get
			{
				if (!string.IsNullOrEmpty(TempDir))
                {
					return TempDir;
				}
                var Test = new HCStringBuilder();
                var MyFolder = AppFolder + System.IO.Path.DirectorySeparatorChar + "Temp";
                if (TestDir(MyFolder, Test) == true)
                {
					TempDir = MyFolder;
					return TempDir;
				}
                var MyFolder2 = MyDocumentsFolder + System.IO.Path.DirectorySeparatorChar + "Temp";
                if (TestDir(MyFolder2, Test) == true)
                {
					TempDir = MyFolder2;
					return TempDir;
				}
                var Err = MyDocumentsFolder.IndexOf(':');
                var MyFolder3 = MyDocumentsFolder.Substring(0, Err + 1);
                MyFolder3 += System.IO.Path.DirectorySeparatorChar + "Temp";
                if (TestDir(MyFolder3, Test) == true)
                {
					TempDir = MyFolder3;
					return TempDir;
				}
                Tools.TrackError("Temp Folder - All folders failed. " + Test);
				TempDir = MyFolder;
				return TempDir;
			}
		}
        /// <summary>
        /// Returns true only when the directory exists or can be created and a scratch file can be
        /// written and deleted in it. On other failures it appends the path and message to Error
        /// and returns false.
        /// </summary>
        private static bool TestDir(string Dir, HCStringBuilder Error)
        {
            try
            {
                if (System.IO.Directory.Exists(Dir) == false)
                {
                    var Direct = System.IO.Directory.CreateDirectory(Dir);
                    try
                    {
                        // Newly created directories are marked hidden. If setting the attribute
                        // fails, the test still passes.
                        Direct.Attributes = FileAttributes.Hidden | FileAttributes.Directory;
                    }
                    catch
                    {
                    }
                }
                var Ta = Dir + System.IO.Path.DirectorySeparatorChar + "Temp.txt";
                // An existing Temp.txt is not rewritten, but it is still deleted.
                if (System.IO.File.Exists(Ta) == false)
                {
                    HCIO.Save(Ta, "TEMP");
                }
                if (System.IO.File.Exists(Ta) == true)
                {
                    System.IO.File.Delete(Ta);
                }
                return true;
            }
            catch (System.IO.IOException e)
            {
                // An IOException whose HRESULT has a low 16-bit code of 32 counts as a pass and is
                // not added to Error.
                if ((System.Runtime.InteropServices.Marshal.GetHRForException(e) & 65535) == 32)
                {
                    return true;
                }
                Error.Append(Dir + "\r\n" + e.Message + "\r\n");
            }
            catch (Exception t)
            {
                Error.Append(Dir + "\r\n" + t.Message + "\r\n");
            }
            return false;
        }
        #endregion
	}
}
