/*
 * Reads details of the machine and user: network adapter addresses, the subkey names under the
 * current user's UnreadMail registry key, and the Windows ProductId value. ProductId is read
 * through ReadM64, which calls the Win32 registry API directly with the 64-bit view flag so that a
 * 32-bit process reaches the native key. The other Id methods return HDId's results unchanged. On
 * failure the readers return a fallback such as "Unknown", an empty array or a string built from
 * the OS version.
 */
using System;
using Microsoft.Win32;
using System.Collections.Generic;
using System.Text;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;

namespace PeldeLia
{
  public class Reg
  {
    #region Win32
    public const int KEY_QUERY_VALUE = 0x00001;
    public const int KEY_WOW64_64KEY = 0x0100;
    public const int KEY_ALL_ACCESS = 63;

    [DllImport("Advapi32.dll")]
    private static extern uint RegOpenKeyEx(
        UIntPtr hKey,
        string lpSubKey,
        uint ulOptions,
        int samDesired,
        out int phkResult);

    [DllImport("Advapi32.dll")]
    private static extern uint RegCloseKey(int hKey);

    [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
    public static extern int RegQueryValueEx
    (
        int hKey,
        string lpValueName,
        int lpReserved,
        ref uint lpType,
        System.Text.StringBuilder lpData,
        ref uint lpcbData
    );
    #endregion
    #region Operations
    /// <summary>
    /// Pads each address's hex text with '0' to 16 characters and splits it into dash-separated
    /// pairs. Addresses whose padded text starts with "0000" are skipped, including empty ones. A
    /// six-byte address 001122334455 becomes 00-11-22-33-44-55-00-00. Results are joined with
    /// commas, the result is an empty string if none qualify, and any exception gives "Unknown".
    /// </summary>
    public static String ReadMacAddress()
    {
      try
      {
        List<Object> Mac = new List<Object>();
        foreach (NetworkInterface MyInterface in NetworkInterface.GetAllNetworkInterfaces())
        {
          String TempMac = "";
          String TempString = MyInterface.GetPhysicalAddress().ToString();
          if (TempString.Length < 16)
          {
            TempString = TempString + new String('0', 16 - TempString.Length);
          }
          if (!TempString.StartsWith("0000"))
          {
            for (int i = 0; i < TempString.Length; i += 2)
            {
              if (i > 0)
              {
                TempMac += "-";
              }
              TempMac += TempString.Substring(i, 2);
            }
            Mac.Add(TempMac);
          }
        }
        String Temp = "";
        for (int i = 0; i < Mac.Count; i++)
        {
          if (i > 0)
          {
            Temp += ",";
          }
          Temp += (String)Mac[i];
        }
        return Temp;
      }
      catch
      {
        return "Unknown";
      }
    }
    /// <summary>
    /// Returns an empty array when the key is absent or reading fails; the key is closed on both
    /// paths and errors go to Tools.WriteLine.
    /// </summary>
    public static String[] ReadEMailAddress()
    {
      String[] Temp = new String[] { };
      RegistryKey MyKey = null;
      try
      {
        RegistryKey BaseKey = Registry.CurrentUser;
        String FullName = @"Software\Microsoft\Windows\CurrentVersion\UnreadMail";
        MyKey = BaseKey.OpenSubKey(FullName);
        if (MyKey != null)
        {
          Temp = MyKey.GetSubKeyNames();
        }
        if (MyKey != null)
        {
          MyKey.Close();
        }
      }
      catch (Exception ex)
      {
        Tools.WriteLine(ex);
        if (MyKey != null)
        {
          MyKey.Close();
        }
      }
      return Temp;
    }
    public static String ReadWindowsId()
    {
      String TempID = ReadM64("SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion\\ProductId");
      // An empty ProductId read falls back to "Windows" followed by Environment.OSVersion.Version.
      if (String.IsNullOrEmpty(TempID))
      {
        return "Windows" + Environment.OSVersion.Version;
      }
      return TempID;
    }
    public static string ReadWindowsId2()
    {
      return HDId.Get();
    }
    public static string ReadWindowsId3()
    {
      return HDId.Get3();
    }
    public static string ReadWindowsId4()
    {
      return HDId.Get4();
    }
    #endregion
    #region Extra 64-Bit Operations
    /// <summary>
    /// Splits the path at the last backslash into subkey and value name: "A\\B\\C" opens "A\\B" and
    /// reads value "C". RegPath must contain a backslash, because the split runs before the try. A
    /// failed open returns an empty string, and the finally closes the handle only if one was
    /// opened.
    /// </summary>
    public static String ReadM64(String RegPath)
    {
      UIntPtr hklm = (UIntPtr)0x80000002;
      Int32 hkRet = 0;
      String Path = RegPath;
      Int32 Index = Path.LastIndexOf("\\");
      String Key = Path.Substring(Index + 1);
      Path = Path.Substring(0, Index);
      try
      {
        UInt32 iRet = RegOpenKeyEx(hklm, Path, 0, KEY_QUERY_VALUE + KEY_WOW64_64KEY, out hkRet);
        if (iRet != 0)
        {
          return "";
        }
        else
        {
          UInt32 RegType = 1;
          UInt32 DataLen = 1024;
          System.Text.StringBuilder TempBuf = new System.Text.StringBuilder(1024);
          RegQueryValueEx(hkRet, Key, 0, ref RegType, TempBuf, ref DataLen);
          return TempBuf.ToString();
        }
      }
      finally
      {
        if (hkRet != 0)
        {
          RegCloseKey(hkRet);
        }
      }
    }
    #endregion
  }
}
