/*
 * Sets lighting channel values over TCP. Connect opens a ClsTcpIpComTh, and SetValue records the
 * channel and dimmer value in a ClsData setting, builds and sends a command and starts a receive.
 * GetReceiveResult then checks the reply against a snapshot of that setting and writes it to the
 * console. Connect must run first, because DisConnect and SetValue use Command without a null
 * check, and Dispose closes any open connection.
 */
using System;

namespace LightControlVELRANEX_Library
{
    /// <summary>
    /// メインフォーム
    /// </summary>
    public partial class ManagementMain : IDisposable
    {

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ManagementMain()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Null until Connect runs, and replaced by each Connect call.
        /// </summary>
        private ClsAbstractCom Command;
        //通信設定用変数
        private ClsData setting;

        /// <summary>
        /// 初期化
        /// </summary>
        
        private void InitializeComponent()
        {
            setting = new ClsData();
            setting.protcol = ClsData.ProtcolType.ProtcolTcpIp;

            setting.powerSeries = 0;//FSPモード
            setting.mode = 0;       //W/B LEDモード
        }

        private void AddMessage(string strRecv, string strCommentRcv)
        {
            Console.WriteLine(strRecv + " " + strCommentRcv);
        }

        /// <summary>
        /// Maps a zero-based index to a channel and its dimmer field: 0 gives Led_CH1 and dimmer, 7
        /// gives Led_CH8 and dimmer8, and any other index, such as 8 or -1, falls back to CH1 and
        /// dimmer.
        /// </summary>
        private void UpdateDimmerAndCh(int nCh, int nValue)
        {
            switch (nCh)
            {
                case 0:
                    //CH1_Dimmer入力
                    setting.channel = (ClsData.Led1_5ch.Led_CH1);
                    setting.dimmer = nValue;
                    break;

                case 1:
                    //CH2_Dimmer入力
                    setting.channel = (ClsData.Led1_5ch.Led_CH2);
                    setting.dimmer2 = nValue;
                    break;

                case 2:
                    //CH3_Dimmer入力
                    setting.channel = (ClsData.Led1_5ch.Led_CH3);
                    setting.dimmer3 = nValue;
                    break;

                case 3:
                    //CH4_Dimmer入力
                    setting.channel = (ClsData.Led1_5ch.Led_CH4);
                    setting.dimmer4 = nValue;

                    break;

                case 4:
                    //CH5_Dimmer入力
                    setting.channel = (ClsData.Led1_5ch.Led_CH5);
                    setting.dimmer5 = nValue;

                    break;

                case 5:
                    //CH6_Dimmer入力
                    setting.channel = (ClsData.Led1_5ch.Led_CH6);
                    setting.dimmer6 = nValue;
                    break;

                case 6:
                    //CH7_Dimmer入力
                    setting.channel = (ClsData.Led1_5ch.Led_CH7);
                    setting.dimmer7 = nValue;
                    break;

                case 7://CH8_Dimmer入力
                    setting.channel = (ClsData.Led1_5ch.Led_CH8);
                    setting.dimmer8 = nValue;
                    break;

                default:
                    setting.channel = (ClsData.Led1_5ch.Led_CH1);
                    setting.dimmer = nValue;
                    break;
            }
        }
        /// <summary>
        /// 接続ボタン押下時の処理
        /// </summary>
        public bool Connect(string ip, int port)
        {
            Command = new ClsTcpIpComTh(ip, port);
            
            // On failure, Open shows its own error message box and returns false.
            if (Command.Open() == false)
            {
                return false;
            }
            return true ;
        }
        /// <summary>
        /// 切断ボタン押下時の処理
        /// </summary>
        public bool DisConnect()
        {
            // Close aborts any pending receive before closing the stream and socket.
            Command.Close();
            return true;
        }
        /// <summary>
        /// 送信ボタン押下時の処理の実装メソッド
        /// </summary>
        /// <param name="nCh">CH</param>
        /// <param name="nValue">調光値</param>
        public bool SetValue(int nCh, int nValue)
        {


            Enum ErrorCode = null;

            string strSendCmd = "";
            string strDisplaySend = "";

            // Must come before MakeSendCommand, which builds the command from setting.
            UpdateDimmerAndCh(nCh, nValue);
            
            ErrorCode = setting.MakeSendCommand(ref strSendCmd, ref strDisplaySend);

            

            // Nothing is sent when the command cannot be built.
            if (ErrorCode.Equals( ClsData.ErrorCode.NoError) == false)
            {
                return false;
            }

            // Send starts the timer that the receive thread later stops, so it comes before
            // ReceiveStart. If the socket is missing or disconnected, Send returns without sending
            // and ReceiveStart then returns false.
            Command.Send(strSendCmd);

            bool bRet = Command.ReceiveStart(GetReceiveResult);
            if (bRet == false)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Runs on the receive thread. Only a NoError result is checked, against the current
        /// setting snapshot and protocol, and then logged; a timeout produces no output here.
        /// </summary>
        public void GetReceiveResult(Enum returnValue, string strRecv)
        {
            AddMessageDelegate addMessage = new AddMessageDelegate(AddMessage);
            string strRcvCmd = null;
            string strDecodeMsg = null;
            Enum ErrorCode = null;

            strRcvCmd = "";
            if (returnValue.Equals( ClsData.ErrorCode.NoError))
            {
                strDecodeMsg = "";

                ErrorCode = setting.CheckReceiveCommand(ref strRecv, ref strRcvCmd, GetNowSetting(), setting.protcol, ref strDecodeMsg);
                addMessage(strRecv, strRcvCmd);
            }

        }


        /// <summary>
        /// Builds a fresh CmdSetting from the current mode, channel, dimmer, lightMode and
        /// powerOnOff values.
        /// </summary>
        private ClsData.CmdSetting GetNowSetting()
        {
            ClsData.CmdSetting nowSetting = new ClsData.CmdSetting();
            nowSetting.mode = setting.mode;
            nowSetting.channel = setting.channel;
            nowSetting.dimmer = setting.dimmer;
            nowSetting.lightMode = setting.lightMode;
            nowSetting.powerOnOff = setting.powerOnOff;
            return nowSetting;
        }

        public delegate void AddMessageDelegate(string strRecv, string strCommentRcv);

        protected virtual void Dispose(bool disposing)
        {
            // Managed cleanup runs only when this is called from Dispose().
            if (disposing)
            {
                ReleaseResources();
            }
        }

        private void ReleaseResources()
        {
            // Skipped when Connect was never called.
            if (Command != null)
            {
                Command.Close();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }


    }
}
