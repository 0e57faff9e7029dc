/*
 * Exposes the comctl32 image-list drag functions as static P/Invoke methods. A drag begins with
 * BeginDrag on an image list handle and image index with a hotspot, appears over a window with
 * DragEnter, follows the cursor through DragMove, hides with DragLeave and ends with EndDrag.
 */
using System;
using System.Runtime.InteropServices;

namespace Win32
{
    public class DragImageList
    {
        [DllImport("comctl32.dll", EntryPoint = "ImageList_BeginDrag", CharSet = CharSet.Auto)]
        public static extern bool BeginDrag(System.IntPtr himlTrack, int iTrack, int dxHotspot, int dyHotspot);
        [DllImport("comctl32.dll", EntryPoint = "ImageList_DragEnter", CharSet = CharSet.Auto)]
        public static extern bool DragEnter(System.IntPtr hwndLock, int x, int y);
        [DllImport("comctl32.dll", EntryPoint = "ImageList_DragLeave", CharSet = CharSet.Auto)]
        public static extern bool DragLeave(System.IntPtr hwndLock);
        [DllImport("comctl32.dll", EntryPoint = "ImageList_DragMove", CharSet = CharSet.Auto)]
        public static extern bool DragMove(int x, int y);
        [DllImport("comctl32.dll", EntryPoint = "ImageList_EndDrag", CharSet = CharSet.Auto)]
        public static extern void EndDrag();
    }
}
