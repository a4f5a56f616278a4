/*
 * Talks to a device over TCP. Open connects with a 3-second wait, and Send writes a Shift-JIS
 * command and starts a one-second Windows Forms timer. ReceiveStart starts a thread that reads
 * until a CRLF-terminated reply arrives and hands it to the stored callback. If the timer ticks
 * first, the command is resent until RetryCount sends are made, and then Abort reports a timeout
 * through the same callback. The thread, the timer handler and Abort share flgReceiveFinish,
 * retryCnt and TimeoutTimer, so each cycle needs Send before ReceiveStart.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Net.Sockets;
using System.Threading;
using System.IO;
using System.Windows.Forms;

namespace LightControlVELRANEX_Library
{
    /// <summary>
    /// TCP/IP通信クラス
    /// </summary>
    public class ClsTcpIpComTh : ClsAbstractCom
    {

        //TcpClient型
        private TcpClient objSck;
        private NetworkStream objStm;

        private int portNo;

        private const int ConnectWaitTime   = 3000;
        private const int ReceiveWaitTime = 100;

        /// <summary>
        /// Cleared by ReceiveStart and set by the finishing receive thread and by Abort; Retry and
        /// Abort do nothing while it is set.
        /// </summary>
        private bool flgReceiveFinish;
        /// <summary>
        /// Last command, kept so that ReceiveTimeout can resend it.
        /// </summary>
        private string strSend;
        private string strReceive;
        private const int RetryCount = 3;
        private const int SendRetryTime = 100;
        private const int ReceiveRetryTime = 1000;

        private Thread myReceiveThread;

        /// <summary>
        /// Stored by ReceiveStart; invoked by the receive thread with the reply, or by Abort with a
        /// timeout.
        /// </summary>
        public ClsTcpIpComTh.MyThreadCallback callbackDelegate;

        private System.Windows.Forms.Timer TimeoutTimer;

        private ManualResetEvent manualEvent = null;
        /// <summary>
        /// Sends made for the current command: Send increments it, while Open, the finishing
        /// receive thread and Abort reset it to 0.
        /// </summary>
        private int retryCnt;
        /// <summary>
        /// TCP/IPのコンストラクタ
        /// </summary>
        /// <param name="ip">接続先IPアドレス</param>
        /// <param name="port">接続先ポート番号</param>

        public ClsTcpIpComTh(string ip, int port)
        {
            objSck = new TcpClient();
            //デリゲートを受取る関数の作成
            myReceiveThread = new Thread(new ThreadStart(ReceiveThread));
            this.Ip_Id = ip;
            portNo = port;
            flgReceiveFinish = false;
            strReceive = "";
        }
        /// <summary>
        /// 接続処理
        /// </summary>
        public override bool Open()
        {

            bool bRet = false;

            manualEvent = new ManualResetEvent(false);
            //オープン
            try
            { 
                manualEvent.Reset();

                if (objSck == null)
                {
                    objSck = new TcpClient();
                }

                Debug.WriteLine("connected =" + objSck.Connected);

                // The attempt runs asynchronously, and ConnectCallback sets manualEvent when it
                // completes, whether it connected or failed.
                objSck.BeginConnect(Ip_Id, portNo, new AsyncCallback(ConnectCallback), objSck);

                // If the event is set but the connection failed, GetStream throws
                // InvalidOperationException and the catch below reports the error.
                if (manualEvent.WaitOne(ConnectWaitTime, false))
                {
                    // A read that waits longer than 4000 ms throws IOException, which the receive
                    // thread reports as Timeout.
                    objSck.ReceiveTimeout = 4000;
                    objSck.SendTimeout = SendRetryTime;
                    objStm = objSck.GetStream();
                    retryCnt = 0;
                    bRet = true;
                }
                else
                {
                    if (objSck != null)
                    {
                        // A closed TcpClient cannot connect again, so the field is nulled and the
                        // next Open creates a new one.
                        objSck.Close();
                        objSck = null;
                    }
                    ErrorMsg("컨트롤러와 통신 할 수 없습니다. 통신 설정과 컨트롤러의 상태를 확인하십시오.", MessageBoxIcon.Hand, "연결 오류");
                    bRet = false;
                }
            }
            catch (Exception)
            {
                objSck = null;
                ErrorMsg("컨트롤러와 통신 할 수 없습니다. 통신 설정과 컨트롤러의 상태를 확인하십시오.", MessageBoxIcon.Hand, "연결 오류");
                bRet = false;
            }
            return  bRet;

        }

        private void ConnectCallback(IAsyncResult ar)
        {
            manualEvent.Set();
        }
        /// <summary>
        /// 閉じる処理
        /// </summary>
        public override void Close()
        {
            if (objSck == null)
            {
                return;
            }

            // Stops a pending receive and its timer before the stream and socket are closed.
            Abort();

            //クローズ
            objStm.Close();
            objSck.Close();
        }
        /// <summary>
        /// 送信
        /// </summary>
        /// <param name="str">送信するコマンド</param>
        public override void Send(string str)
        {
            byte[] datTx = null;

            if (objSck == null)
            {
                return;

            }
            if (objSck.Connected == false)
            {
                return;
            }
            strSend = str;

            if(objStm.CanWrite == true)
            {
                datTx = System.Text.Encoding.GetEncoding("SHIFT-JIS").GetBytes(str);
                objStm.Write(datTx, 0, datTx.GetLength(0));

                Console.WriteLine(str);

                // Every send, resends included, gets a new 1000 ms timer whose Tick runs
                // ReceiveTimeout through the message loop of the thread calling Send.
                TimeoutTimer = new System.Windows.Forms.Timer();
                TimeoutTimer.Tick += new EventHandler(ReceiveTimeout);
                TimeoutTimer.Interval = ReceiveRetryTime;
                TimeoutTimer.Start();
                retryCnt++;


            }
            else
            {
                ErrorMsg("보낼 수 없습니다. 통신 설정을 점검하십시오.", MessageBoxIcon.Hand, "전송 오류");
                objStm.Close();
                objStm.Close();
            }

        }
        /// <summary>
        /// 受信スレッド
        /// </summary>
        public override  bool ReceiveStart(MyThreadCallback callback)
        {

            if (objSck == null)
            {
                return false;
            }
            if (objSck.Connected == false)
            {
                return false;
            }
            bool bReceiveStart = true;
            callbackDelegate = callback;


            if (objStm.CanRead == true)
            {
                flgReceiveFinish = false;  //受信の開始
                Thread receiveThread = new Thread(new ThreadStart(ReceiveThread));
                receiveThread.Start();
            }
            else
            {
                ErrorMsg("받을 수 없습니다. 통신 설정을 점검하십시오.", MessageBoxIcon.Hand, "수신 오류");
                objSck.Close();
                objStm.Close();
                bReceiveStart = false;
            }

            return bReceiveStart;
        }


        /// <summary>
        /// Runs on its own thread. After the loop ends or fails, it stops the timer, marks the
        /// receive finished, resets retryCnt and calls callbackDelegate from this thread.
        /// </summary>
        private void ReceiveThread()
        {
            ClsData.ErrorCode returnValue = ClsData.ErrorCode.NoError;
            MemoryStream ms = new MemoryStream();
            byte[] buff = new byte[256];
            System.Text.Encoding enc = System.Text.Encoding.UTF8;

            try  //通信タイムアウトの為
            {
                do
                {



                    int byteCount = objStm.Read(buff, 0, buff.Length);
                    // Zero bytes means the peer closed the connection; the loop then ends with
                    // NoError and whatever strReceive already holds.
                    if (byteCount == 0)
                    {
                        // 切断された時
                        ErrorMsg("서버가 세션을 끊었습니다. 다시 실행하십시오.", MessageBoxIcon.Hand, "서버 연결 오류");
                        break;
                    }
                    else
                    {
                        ms.Write(buff, 0, byteCount);
                       // The whole accumulated buffer is decoded each time, so a multibyte
                       // character split across two reads comes out whole; a reply read as "OK"
                       // and then "\r\n" decodes to "OK\r\n" and ends the loop.
                       strReceive = enc.GetString(ms.ToArray());
                    }

                }
                while (strReceive.IndexOf("\r\n") == -1);

            }
            catch (IOException IOex)
            {
                strReceive = "";
                // A read timeout or socket failure reaches the callback as Timeout with empty
                // text.
                returnValue = ClsData.ErrorCode.Timeout;
                ErrorMsg(IOex.Message, MessageBoxIcon.Hand, "오류");
            }
            catch(ObjectDisposedException)
            {
                // Abortで終了
                strReceive = "";
                returnValue = ClsData.ErrorCode.Timeout;
                ErrorMsg("시간 내에 받을 수 없습니다. 통신 설정을 확인하십시오.", MessageBoxIcon.Hand, "수신 오류");

            }
            catch (InvalidOperationException)
            {
                // Abortで終了
                strReceive = "";
                returnValue = ClsData.ErrorCode.Timeout;
            }
            // Assumes Send created the timer; stopping it keeps a resend from firing after the
            // reply.
            TimeoutTimer.Stop();
            // Once this is set, a later Abort returns at its guard, so the callback is not invoked
            // a second time with a timeout.
            flgReceiveFinish = true;
            retryCnt = 0;

            Console.WriteLine(strReceive);

            

            if (callbackDelegate != null)
            {
                callbackDelegate(returnValue, strReceive);
            }
        }

        /// <summary>
        /// With RetryCount 3, the first Send leaves retryCnt at 1. The ticks at 1 and 2 resend and
        /// raise it to 2 and 3, and the tick at 3 calls Abort, so a command goes out at most three
        /// times.
        /// </summary>
        private void ReceiveTimeout(System.Object sender, EventArgs e)
        {
            Console.WriteLine("재시도 횟수:" + String.Format("{0:00}", retryCnt));
            if (retryCnt >= RetryCount)
            {
                Abort();
                return;
            }
            Retry();
            Console.WriteLine("Retry:" + String.Format("{0:00}", retryCnt));
            Send(strSend);
            Console.WriteLine("RetrySend:" + String.Format("{0:00}", retryCnt));
            Console.WriteLine("RetryReceive:" + String.Format("{0:00}", retryCnt));
        }

        /// <summary>
        /// Stops the current timer and the receive thread before ReceiveTimeout resends; it does
        /// nothing without a socket or once the receive has finished.
        /// </summary>
        void Retry()
        {
            if (objSck == null)
            {
                return;
            }
            if (flgReceiveFinish)
            {
                return;
            }
            TimeoutTimer.Stop();
            try
            {
                myReceiveThread.Abort();
                myReceiveThread.Join();
            }
            catch (ThreadStateException)
            { }
        }

        /// <summary>
        /// Ends a pending receive: it resets retryCnt, stops the timer and the receive thread, and
        /// reports Timeout with empty text, but only if Send created a timer.
        /// </summary>
        public override  void Abort()
        {
            if (objSck == null)
            {
                return;
            }
            if (flgReceiveFinish)
            {
                return;
            }
            flgReceiveFinish = true;
            retryCnt = 0;

            if (TimeoutTimer != null)
            {
                TimeoutTimer.Stop();
                try
                {
                    myReceiveThread.Abort();
                    myReceiveThread.Join();
                }
                catch (ThreadStateException)
                { }

                if (callbackDelegate != null)
                {
                    //受信が不調になると、再受信がかかるまでここを通らないので、
                    //ここに記載することで、受信失敗を返す。
                    callbackDelegate(ClsData.ErrorCode.Timeout, "");
                }
            }
        }


    }
}
