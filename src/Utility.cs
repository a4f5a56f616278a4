/*
 * Static helpers for addresses: one finds the local machine's IPv4 address through DNS, and the
 * other pads a dotted address to four three-digit parts.
 */
using System;
using System.IO.Ports;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

namespace LightControlVELRANEX_Library
{
    /// <summary>
    /// ユーティリティークラス
    /// </summary>
    public class ClsUtility
    {


        /// <summary>
        /// 自分のIPアドレスを取得し、返します。
        /// </summary>
        /// <returns>IPアドレス</returns>
        public static string GetIpAddress()
        {
            string strIPAddress = null;
            IPAddress[] IpAddrW = null;

            strIPAddress = "";

            //自分のIPアドレスを得る
            string strHostName = Dns.GetHostName();
            // Looks up every address registered for this host name.
            IpAddrW = Dns.GetHostAddresses(strHostName);

            //IPv4 or IPv6の絞込
            foreach (IPAddress ipBuff in IpAddrW)
            { //インタフェースが持つIPアドレスからIPv4と一致するものだけを取得する
                // Only IPv4 addresses are kept; when several match, the last one is returned, and
                // an empty string is returned when none do.
                if (ipBuff.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                {
                    strIPAddress = ipBuff.ToString();
                }
            }

            return strIPAddress;

        }

        /// <summary>
        /// Pads the first four dot-separated numbers to three digits each. It returns an empty
        /// string if there are fewer than four parts or any of them is not an integer, and it
        /// ignores parts after the fourth.
        /// </summary>
        public static string ShapeIpAddress(string addrres)
        {
            string strIPAddress = null;
            //IPアドレスを分割
            strIPAddress = "";
            int Ipintbuf = 0;
            String[] strPart = addrres.Split('.');
            if (strPart.Length == 0)
            {
                strIPAddress = "";
                return  strIPAddress;
            }
            else
            {
                if (int.TryParse(strPart[0], out Ipintbuf))
                {
                    // The 000 format pads to at least three digits, so "7" becomes "007" and "40"
                    // becomes "040", while a value above 999 keeps all its digits.
                    strIPAddress = String.Format("{0:000}", Ipintbuf);
                }
                else
                {
                    strIPAddress = ""; 
                    return strIPAddress;
                }
                for (int nIndex = 1; nIndex <= 3; nIndex++)
                {
                    if (strPart.Length > nIndex)
                    {
                        if (int.TryParse(strPart[nIndex], out Ipintbuf))
                        {
                            strIPAddress = strIPAddress + "." + String.Format("{0:000}", Ipintbuf);
                        }
                        else
                        {
                            strIPAddress = "";
                            return strIPAddress;
                        }

                    }
                    else
                    {
                        strIPAddress = "";
                        return strIPAddress;
                    }
                }
            }
            return strIPAddress;
        }
       
    }
}
