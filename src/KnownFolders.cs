/*
 * Resolves the current user's Documents folder through shell32's SHGetKnownFolderPath, the
 * location of the game's statistics file.
 */
using System;
using System.Runtime.InteropServices;

namespace Blitzrechnen
{
    static class KnownFolders
    {
        /// <summary>
        /// With PreserveSig false, a failing HRESULT is thrown as an exception and the path is
        /// returned as a string.
        /// </summary>
        [DllImport("shell32", CharSet = CharSet.Unicode, ExactSpelling = true, PreserveSig = false)]
        private static extern string SHGetKnownFolderPath(
            [MarshalAs(UnmanagedType.LPStruct)] Guid rfid, uint dwFlags, int hToken = 0);

        public static string GetDocumentsPath()
        {
            // FOLDERID_Documents = {FDD39AD0-238F-46AF-ADB4-6C85480369C7}
            return SHGetKnownFolderPath(new Guid("FDD39AD0-238F-46AF-ADB4-6C85480369C7"), 0);
        }

    }
}
