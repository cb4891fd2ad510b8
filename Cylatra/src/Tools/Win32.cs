/*
 * Declares the constants, filter layout and native imports that ask Windows to send device
 * interface notifications to a window handle.
 */
using System;
using System.Runtime.InteropServices;

namespace Cylatra.Tools
{
    /// <summary>
    /// Windows declarations for device notifications; they exist only on Windows.
    /// </summary>
    public static class Win32
    {
        public const int DBT_DEVTYP_DEVICEINTERFACE = 0x00000005;
        public const int DEVICE_NOTIFY_WINDOW_HANDLE = 0x00000000;
        public static readonly Guid GUID_DEVINTERFACE_HID = new Guid("4D1E55B2-F16F-11CF-88CB-001111000030");

        /// <summary>
        /// Sequential layout keeps the fields in their declared order, so the struct can be
        /// marshalled as the buffer that NotificationFilter points to, with dbcc_size holding its
        /// byte size.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct DEV_BROADCAST_DEVICEINTERFACE
        {
            public int dbcc_size;
            public int dbcc_devicetype;
            public int dbcc_reserved;
            public Guid dbcc_classguid;
            public short dbcc_name;
        }

        /// <summary>
        /// SetLastError keeps the error code of a failed call, which returns zero, readable
        /// afterward.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        public static extern IntPtr RegisterDeviceNotification(IntPtr hRecipient, IntPtr NotificationFilter, int Flags);

        [DllImport("kernel32.dll")]
        public static extern int GetLastError();
    }
}
