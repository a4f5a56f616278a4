/*
 * Defines the shared interface of a communication channel: open, close, send a command string,
 * start a receive that reports through a callback, and abort. It also holds the target address and
 * a switch that silences error message boxes.
 */
using System;
using System.Net.Sockets;
using System.IO.Ports;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

namespace LightControlVELRANEX_Library
{
    public abstract class ClsAbstractCom
    {

        /// <summary>
        /// Target host, which ClsTcpIpComTh passes to BeginConnect.
        /// </summary>
        public string Ip_Id = "";

        private bool EnableMsg = true;
        /// <summary>
        /// メッセージボックス有効/無効の設定を行う
        /// </summary>
        public void SetEnableMsgbox(bool enable)
        {

            EnableMsg = enable;
        }


        protected void ErrorMsg(string msg, MessageBoxIcon icon, string title)
        {
            if (EnableMsg)
            {
                MessageBox.Show(msg, title, MessageBoxButtons.OK, icon);
            }
        }

        public abstract bool Open();
        public abstract void Close();
        public abstract void Send(string str);
        public delegate void MyThreadCallback(Enum returnValue, string strRcv);
        public abstract bool ReceiveStart(MyThreadCallback callback);
        public abstract void Abort();



    }
}
