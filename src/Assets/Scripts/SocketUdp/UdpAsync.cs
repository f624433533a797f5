/*
 * Wraps one UDP socket that talks to a single server endpoint found through DNS. GetInstance
 * builds the shared instance lazily. Sends go out through SendTo or BeginSendTo. AsynRecive takes
 * one datagram and hands it to onRecMsg on the socket's callback thread. After each completed
 * receive, the caller must start the next one.
 */
using UnityEngine;
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace SocketUdp
{
    public class UdpAsync
    {
        /// <summary>
        /// The handler gets a new array sized to the datagram, never the shared buffer itself.
        /// </summary>
        public delegate void OnRevMsg(byte[] msg);
        /// <summary>
        /// Every receive reuses this buffer, so a new receive should not start until ReciveCallback
        /// has copied the last datagram out.
        /// </summary>
        private byte[] buffer = new byte[1024];

        public Socket udpClient = null;
        private IPEndPoint serverIp;
        /// <summary>
        /// Passed by ref to BeginReceiveFrom and EndReceiveFrom, so after a receive it holds the
        /// sender's address, and later sends go to that endpoint instead of serverIp.
        /// </summary>
        private EndPoint remoteEP = null;
        private static UdpAsync instance;
        static string remoteHost = string.Empty;
                                                //端口必须和服务端的同步
        static int remotePort = 0;
        /// <summary>
        /// GetInstance sets this before calling the constructor, which reads it rather than its
        /// remoteHost argument.
        /// </summary>
        static IPAddress ipaddress;
        
        /// <summary>
        /// udp接收到服务发来的消息回调
        /// </summary>
        public OnRevMsg onRecMsg;//声明一个委托对象

        public UdpAsync(AddressFamily addressFamily, string remoteHost, int remotePort)
        {
            udpClient = new Socket(addressFamily, SocketType.Dgram, ProtocolType.Udp);
            serverIp = new IPEndPoint(ipaddress, remotePort);//s设置连接的ip和端口
            remoteEP = (EndPoint)this.serverIp;
        }


        public static UdpAsync GetInstance()
        {
            if (instance == null)
            {
                remoteHost = "www.game-server.example";
                remotePort = 8022;
                // Each resolved address overwrites the previous one, so the last entry of the DNS
                // list is used; with the list [IPv4, IPv6], the IPv6 address wins.
                IPAddress[] IpList = Dns.GetHostAddresses(remoteHost);
                foreach (var item in IpList)
                {
                    Debug.Log(item);
                    ipaddress = item;
                }
                AddressFamily Af;
                // The socket's family must match the address it sends to, so it is taken from the
                // chosen address.
                if (ipaddress.AddressFamily == AddressFamily.InterNetworkV6)
                {
                    Debug.Log("Connect InterNetworkV6");
                    Af = AddressFamily.InterNetworkV6;
                }
                else
                {
                    Debug.Log("Connect InterNetwork");
                    Af = AddressFamily.InterNetwork;
                }
                
              
                instance = new UdpAsync(Af, remoteHost, remotePort);


            }

            return instance;
        }

        public void SendMsgTest()
        {
            udpClient.SendTo(Encoding.UTF8.GetBytes("ssss"),this.remoteEP);
        }

        public void AsynRecive()
        {
            // This takes one datagram only, because ReciveCallback does not start another receive;
            // the owner has to call this again.
            udpClient.BeginReceiveFrom(this.buffer, 0, this.buffer.Length, 0, ref this.remoteEP, new AsyncCallback(this.ReciveCallback), (object)null);
        }

        public void ReciveCallback(IAsyncResult asyncResult)
        {
            if (!asyncResult.IsCompleted)
                return;

            // num is the datagram length, at most 1024 here; a 5-byte reply gives msg of length 5
            // holding buffer[0..4], and the rest of buffer is ignored.
            int num = this.udpClient.EndReceiveFrom(asyncResult, ref this.remoteEP);
            Debug.Log((object)("recvLen=" + (object)num + " serverEnd=" + (object)this.remoteEP));

            // This runs on the socket's callback thread, not Unity's main thread.
            if (null != onRecMsg)
            {
                byte[] msg = new byte[num];
                Array.Copy(buffer, msg, num);
                onRecMsg(msg);
            }
        }

        public void SendMessage(string str)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(str);

            // SendCallback finishes the send, so the log below can print before the datagram is
            // actually sent.
            this.udpClient.BeginSendTo(bytes, 0, bytes.Length, 0, this.remoteEP, new AsyncCallback(this.SendCallback), (object)null);

            Debug.Log((object)("yi fa song" ));

        }

        private void SendCallback(IAsyncResult asyncResult)
        {
            if (!asyncResult.IsCompleted)
                return;
            // EndSendTo completes the operation and rethrows any send error on the callback
            // thread.
            this.udpClient.EndSendTo(asyncResult);
        }


        public void closeConnect()
        {

            try
            {
                // Shutdown and Close run only when the socket reports Connected; the field is
                // cleared afterwards unless one of them threw.
                if (udpClient != null && udpClient.Connected)
                {
                    this.udpClient.Shutdown(SocketShutdown.Both);
                    this.udpClient.Close();
                    Debug.Log("断开socket连接2");
                }
                this.udpClient = (Socket)null;
            }
            catch (SocketException ex)
            {
                Debug.LogWarning((object)("e=" + ex.ToString()));
            }
        }
    }



}
