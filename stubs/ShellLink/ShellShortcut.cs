// Stand-in for the third-party ShellLink library's ShellShortcut (a wrapper over Windows'
// IShellLink). Only what AutoSave reads: the target path of a .lnk file, taken from the file's
// binary format as the public [MS-SHLLINK] specification describes it, without the Windows shell.
using System;
using System.IO;
using System.Text;

namespace ShellLink
{
    /// <summary>
    /// A shell link (.lnk) file, read once when constructed.
    /// </summary>
    public class ShellShortcut
    {
        private const int HEADER_SIZE = 0x4C;
        private const int HAS_LINK_TARGET_ID_LIST = 0x1, HAS_LINK_INFO = 0x2, HAS_NAME = 0x4, HAS_RELATIVE_PATH = 0x8, IS_UNICODE = 0x80;

        public ShellShortcut(string lnkPath)
        {
            byte[] bytesLink = File.ReadAllBytes(lnkPath);
            Path = ReadTargetPath(bytesLink, System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(lnkPath)));
        }

        /// <summary>
        /// The link target's full path; empty when the link holds none (e.g. a link to a shell
        /// folder without a file system path).
        /// </summary>
        public string Path { get; private set; }

        /// <summary>
        /// LinkInfo gives the path as LocalBasePath (or a network share's NetName) plus
        /// CommonPathSuffix, Unicode when the header offers it. Without LinkInfo, the RELATIVE_PATH
        /// string is taken relative to the folder of the .lnk file.
        /// </summary>
        private static string ReadTargetPath(byte[] bytesLink, string stringLinkFolder)
        {
            if (bytesLink.Length < HEADER_SIZE || BitConverter.ToInt32(bytesLink, 0) != HEADER_SIZE)
                throw new InvalidDataException("Not a shell link file.");
            int intFlags = BitConverter.ToInt32(bytesLink, 20);
            int intOffset = HEADER_SIZE;
            if ((intFlags & HAS_LINK_TARGET_ID_LIST) != 0)
                intOffset += 2 + BitConverter.ToUInt16(bytesLink, intOffset);
            if ((intFlags & HAS_LINK_INFO) != 0)
            {
                int intInfo = intOffset;
                intOffset += BitConverter.ToInt32(bytesLink, intInfo);
                int intHeaderSize = BitConverter.ToInt32(bytesLink, intInfo + 4);
                int intInfoFlags = BitConverter.ToInt32(bytesLink, intInfo + 8);
                bool boolUnicode = intHeaderSize >= 0x24;
                string stringSuffix = boolUnicode
                    ? ReadUnicodeZ(bytesLink, intInfo + BitConverter.ToInt32(bytesLink, intInfo + 32))
                    : ReadAnsiZ(bytesLink, intInfo + BitConverter.ToInt32(bytesLink, intInfo + 24));
                if ((intInfoFlags & 0x1) != 0) // VolumeIDAndLocalBasePath
                {
                    string stringBase = boolUnicode
                        ? ReadUnicodeZ(bytesLink, intInfo + BitConverter.ToInt32(bytesLink, intInfo + 28))
                        : ReadAnsiZ(bytesLink, intInfo + BitConverter.ToInt32(bytesLink, intInfo + 16));
                    return stringBase + stringSuffix;
                }
                if ((intInfoFlags & 0x2) != 0) // CommonNetworkRelativeLinkAndPathSuffix
                {
                    int intNetwork = intInfo + BitConverter.ToInt32(bytesLink, intInfo + 20);
                    int intNetNameOffset = BitConverter.ToInt32(bytesLink, intNetwork + 8);
                    string stringNetName = intNetNameOffset > 0x14
                        ? ReadUnicodeZ(bytesLink, intNetwork + BitConverter.ToInt32(bytesLink, intNetwork + 20))
                        : ReadAnsiZ(bytesLink, intNetwork + intNetNameOffset);
                    return stringSuffix.Length == 0 ? stringNetName : stringNetName.TrimEnd('\\') + "\\" + stringSuffix;
                }
            }
            // StringData: NAME_STRING comes before RELATIVE_PATH; each is a character count and
            // the characters.
            bool boolUnicodeStrings = (intFlags & IS_UNICODE) != 0;
            if ((intFlags & HAS_RELATIVE_PATH) == 0)
                return string.Empty;
            if ((intFlags & HAS_NAME) != 0)
                intOffset += 2 + BitConverter.ToUInt16(bytesLink, intOffset) * (boolUnicodeStrings ? 2 : 1);
            int intCount = BitConverter.ToUInt16(bytesLink, intOffset);
            string stringRelative = boolUnicodeStrings
                ? Encoding.Unicode.GetString(bytesLink, intOffset + 2, intCount * 2)
                : Encoding.Default.GetString(bytesLink, intOffset + 2, intCount);
            return System.IO.Path.GetFullPath(System.IO.Path.Combine(stringLinkFolder, stringRelative.Replace('\\', System.IO.Path.DirectorySeparatorChar)));
        }

        private static string ReadAnsiZ(byte[] bytes, int intStart)
        {
            int intEnd = Array.IndexOf(bytes, (byte)0, intStart);
            return Encoding.Default.GetString(bytes, intStart, (intEnd < 0 ? bytes.Length : intEnd) - intStart);
        }

        private static string ReadUnicodeZ(byte[] bytes, int intStart)
        {
            int intEnd = intStart;
            while (intEnd + 1 < bytes.Length && (bytes[intEnd] != 0 || bytes[intEnd + 1] != 0))
                intEnd += 2;
            return Encoding.Unicode.GetString(bytes, intStart, intEnd - intStart);
        }
    }
}
