using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace WindowsFormsApp1
{
    public partial class Form1 : Form
    {
        DeviceNotifyCallBack deviceNotifyCallBack;
        TcpClientServer tcpClient;
        Transcribe tran;
        public Form1()
        {
            Opacity = 0;

            InitializeComponent();
            WebSocketServe webSocketServe = new WebSocketServe();
            webSocketServe.Start();
            tcpClient = new TcpClientServer();
            tran = new Transcribe();
            cmbRecordDevice.Items.Clear();
            for (int i = 0; i < NAudio.Wave.WaveIn.DeviceCount; i++)
            {
                NAudio.Wave.WaveInCapabilities WaveInCaps = NAudio.Wave.WaveIn.GetCapabilities(i);
                cmbRecordDevice.Items.Add(WaveInCaps.ProductName);
            }
            if (cmbRecordDevice.Items.Count > 0)
            {
                cmbRecordDevice.SelectedIndex = 0;
            }

            for (int i = 0; i < cmbRecordDevice.Items.Count; i++)
            {
                string sItemText = cmbRecordDevice.GetItemText(cmbRecordDevice.Items[i]);
                sItemText = sItemText.Replace(" ", "");
                Console.WriteLine(sItemText.ToLower());
                int iPos = sItemText.ToLower().IndexOf("usbaudiodevice");
                if (iPos != -1)
                {
                    cmbRecordDevice.SelectedIndex = i;
                }
            }

            deviceNotifyCallBack = new DeviceNotifyCallBack(DeviceReturnMessage); //初始化设备消息通知回调
            Console.WriteLine("start");
            bool bInitializeRes = SmartPhoneBoxSDK.Initialize();  //初始化

            if (bInitializeRes)
            {
                bool bConnect = SmartPhoneBoxSDK.IsDeviceConnected();  //检测
                state.Text = bConnect ? "已连接" : "断开";
                if (bConnect)
                {
                    Console.WriteLine("启动成功----------");
                    tcpClient.Start("type:start#start:true");
                    SmartPhoneBoxSDK.SetNotifyCallBack(deviceNotifyCallBack);        //设置设备的消息回调
                }
            }
        }

        private void DeviceReturnMessage(byte msgType, ref IntPtr pMsg)
        {
            switch (msgType)
            {
                case 43: //来电
                    {
                        CallInfo_t callInfo = (CallInfo_t)Marshal.PtrToStructure(pMsg, typeof(CallInfo_t));
                        string phoneNumber = callInfo.number;
                        Console.WriteLine("新的电话", phoneNumber);
                        tcpClient.Start("type:incall#phone:" + phoneNumber);
                    }
                    break;
                case 44: //接听
                    Console.WriteLine("用户接听电话");
                    tcpClient.Start("type:answer#state:true");
                    break;
                case 45: //挂断
                    tcpClient.Start("type:hangup#phone:13800000000");
                    break;

            }
        }



        private void Button1_Click(object sender, EventArgs e)
        {
            SmartPhoneBoxSDK.HangUp();
        }

        private void Button2_Click(object sender, EventArgs e)
        {
            TcpClientServer tcpClientServer = new TcpClientServer();
            String data = "type:incall#phone:13800000000";
            tcpClientServer.Start(data);
        }

        private void BtnRecordDevice_Click(object sender, EventArgs e)
        {
            tran.Start("D:\\testRecord.wav");
        }
    }
}
