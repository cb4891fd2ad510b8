/*
 * Reads license records from a USB dongle and tracks whether one matches a given application id. A
 * window first calls RegisterHidNotification to receive HID device-change messages. ReadDog then
 * fetches records through AppNox and decrypts each one. On a match it stores the user, hardware id
 * and network-verify flag and raises OnDogStatusChange(true); otherwise it clears that state and
 * raises OnDogStatusChange(false). All state lives in a lazily created singleton.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using Cylatra.Tools;

namespace Cylatra.Authority
{
    public class DogUSB
    {
        static DogUSB _instance = null;
        string _doghardId = "";
        string _dogUser = "";
        bool _netVerify = true;
        int _appId = -1;

        public static DogUSB Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new DogUSB();
                return _instance;
            }
        }

        public string DoghardId
        {
            get { return _doghardId; }
        }

        public string DogUser
        {
            get { return _dogUser; }
        }

        public bool NetVerify
        {
            get { return _netVerify; }
        }

        public int AppId
        {
            get { return _appId; }
        }

        /// <summary>
        /// ReadDog invokes this without a null check, so a handler must be assigned before any
        /// read.
        /// </summary>
        public static System.Action<bool> OnDogStatusChange;

        public void RegisterHidNotification(IntPtr Handle)
        {
            Win32.DEV_BROADCAST_DEVICEINTERFACE devBroadcastDeviceInterface = new Win32.DEV_BROADCAST_DEVICEINTERFACE();
            int intSize = Marshal.SizeOf(devBroadcastDeviceInterface);
            // The API reads dbcc_size to tell which struct layout it was given.
            devBroadcastDeviceInterface.dbcc_size = intSize;
            devBroadcastDeviceInterface.dbcc_devicetype = Win32.DBT_DEVTYP_DEVICEINTERFACE;
            devBroadcastDeviceInterface.dbcc_reserved = 0;
            devBroadcastDeviceInterface.dbcc_classguid = Win32.GUID_DEVINTERFACE_HID;
            devBroadcastDeviceInterface.dbcc_name = 0;
            // The struct is copied into unmanaged memory because RegisterDeviceNotification takes
            // a pointer.
            IntPtr devBroadcastDeviceInterfaceBuffer = Marshal.AllocHGlobal(intSize);
            Marshal.StructureToPtr(devBroadcastDeviceInterface, devBroadcastDeviceInterfaceBuffer, true);

            IntPtr devNotice = Win32.RegisterDeviceNotification((IntPtr)Handle, devBroadcastDeviceInterfaceBuffer, Win32.DEVICE_NOTIFY_WINDOW_HANDLE);
            // A zero handle means registration failed; the Win32 error code is shown instead.
            if (devNotice == IntPtr.Zero)
                MessageBox.Show(Win32.GetLastError().ToString());
        }

        /// <summary>
        /// This is static and shared by every call, so the false event is skipped only once.
        /// </summary>
        static bool firstReadDog = true;

        public void ReadDog(int appId)
        {
            bool haveSuccess = false;
            string doghardId = "";
            // doghardId is filled through the ref argument, and each dictionary value is one
            // encrypted record.
            var dogDatas = AppNox.GetNoxData(ref doghardId);
            if (dogDatas.Count > 0)
            {
                foreach (var item in dogDatas)
                {
                    var data = item.Value;

                    string decryptData = "";
                    // The three keys are tried in turn; if the third also throws, the exception
                    // propagates out of ReadDog.
                    try
                    {
                        decryptData = Crypt.DecryptString(data, "KEY_PLACEHOLDER_1");
                    }
                    catch (Exception)
                    {
                        try
                        {
                            decryptData = Crypt.DecryptString(data, "KEY_PLACEHOLDER_2");
                        }
                        catch (Exception)
                        {
                            decryptData = Crypt.DecryptString(data, "KEY_PLACEHOLDER_3");
                        }
                    }
                    // Fields are user, application id and a net-verify flag, where "1" means true.
                    var dataArr = decryptData.Split('○');
                    // This is set even for records that don't match, but it is cleared below if
                    // none matches.
                    _dogUser = dataArr[0].Trim();
                    if (int.Parse(dataArr[1]) == appId)
                    {
                        _appId = int.Parse(dataArr[1]);
                        _netVerify = dataArr[2] == "1";
                        _doghardId = doghardId;
                        OnDogStatusChange(true);
                        haveSuccess = true;
                        break;
                    }
                }
            }
            else
            {
                haveSuccess = false;
            }

            if (!haveSuccess)
            {
                _doghardId = _dogUser = "";
                _netVerify = true;
                // Example: with no dongle at startup, the first call only clears the flag and the
                // second raises false. Because _appId is not reset on failure, any later failure
                // after a match raises false.
                if (firstReadDog && _appId == -1)
                {
                    firstReadDog = false;
                }
                else
                {
                    OnDogStatusChange(false);
                }
            }
        }
    }
}
