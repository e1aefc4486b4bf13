using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace WindowsFormsApp1  
{
    [StructLayout(LayoutKind.Sequential)]
    public struct CallInfo_t
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = SmartPhoneBoxSDK.MAX_PHONE_NUMBER_SIZE)]
        public string number;
    }

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void DeviceNotifyCallBack(byte msgType, ref IntPtr pMsg);

    public static class SmartPhoneBoxSDK
    {
        public const string DLLPath = "SmartPhoneBoxCore.dll";

        #region Board State define

        public const int MAX_PHONE_NUMBER_SIZE = 24;

        #endregion

        #region Core API

        /// <summary>
        /// Smartphone Box初始化
        /// </summary>
        /// <returns>true:成功 ; false:失败</returns>
        [DllImport(DLLPath, EntryPoint = "Initialize")]
        public static extern bool Initialize();

        /// <summary>
        /// 检查设备是否已经连接到USB系统
        /// </summary>
        /// <returns>true:已连接，可正常使用； false:设备未连接，不可正常使用</returns>
        [DllImport(DLLPath, EntryPoint = "IsDeviceConnected")]
        public static extern bool IsDeviceConnected();

        /// <summary>
        /// 设置消息的回调函数
        /// </summary>
        /// <param name="pCallBack">回调函数</param>
        [DllImport(DLLPath, EntryPoint = "SetNotifyCallBack", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetNotifyCallBack([MarshalAs(UnmanagedType.FunctionPtr)] DeviceNotifyCallBack pCallBack);

        /// <summary>
        /// 呼叫功能
        /// </summary>
        /// <param name="pNumber">待拨打号码</param>
        /// <returns>true:呼叫命令发送成功</returns>
        [DllImport(DLLPath, EntryPoint = "Dial", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool Dial(string pNumber);

        /// <summary>
        /// 挂机
        /// </summary>
        /// <returns>true:挂机命令发送成功</returns>
        [DllImport(DLLPath, EntryPoint = "HangUp")]
        public static extern bool HangUp();

        /// <summary>
        /// 接听
        /// </summary>
        /// <returns>true:接听命令发送成功</returns>
        [DllImport(DLLPath, EntryPoint = "Answer")]
        public static extern bool Answer();
        #endregion
    }
}
