/*
 * Keeps settings for light-controller power supplies, turns them into ASCII command frames and
 * checks the replies. Callers set the public properties, call MakeSendCommand or
 * MakeSendCommandComSet to get a frame plus readable text, then pass the reply to
 * CheckReceiveCommand, CheckReceiveCommand_settingcheck or CheckReceiveCommandComSet. The series
 * builders write '@', a two-character address and the command. Under EIA-485 they add a two-digit
 * ID, then an optional GetChecksum value and CR LF. The checkers strip CR and LF, accept only
 * fixed lengths, verify any checksum and read a result letter at index 3. Both sides read the same
 * fields, so mode, channel, unit, protocol and checksum settings should stay fixed between sending
 * and checking.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace LightControlVELRANEX_Library
{
    //명령어 관리
    public class ClsData
    {
        //전원부 시리즈
        public enum PowerType
        {
            /// <summary>
            /// Compared as ints against powerSeries. PowerSeriesPFBR (3) selects the PFBR builder
            /// and the PFBR reply checker. Every other number, including ones outside this enum,
            /// goes to the PSB3/PSCC/PD3 path.
            /// </summary>
            PowerSeriesPD3 = 0,
            PowerSeriesPSB3,
            PowerSeriesPSCC,
            PowerSeriesPFBR
        }
        //모드
        public enum ModeType
        {
            ModeDimmer = 0,
            ModeLight,
            ModePowerOnOff,
            ModeCheckSettingStatus,
            ModeCheckOverCurrent,
            ModeInitAllChannel,
            ModeKnobStatus,
            ModeCommandStatus,
            ModeVersionCheck,
            ModeStatusCheck,
            ModeErrorReset
        }
        //채널
        public enum ChannelType
        {
            /// <summary>
            /// Channel values are zero-based. Ch1 is 0 and goes out as address "00", and Ch8 is 7
            /// and goes out as "07". ChAll (8) is refused for dimmer, flash-mode and status-check
            /// frames, and becomes address "FF" only in on/off frames.
            /// </summary>
            Ch1 = 0,
            Ch2,
            Ch3,
            Ch4,
            Ch5,
            Ch6,
            Ch7,
            Ch8,
            ChAll
        }
        //LED 채널 번호 (channel 속성 값)
        public static class Led1_5ch
        {
            /// <summary>
            /// Integer constants equal to the first eight ChannelType values, usable where a
            /// constant int is required. There is no constant for ChAll.
            /// </summary>
            public const int Led_CH1 = (int)ChannelType.Ch1;
            public const int Led_CH2 = (int)ChannelType.Ch2;
            public const int Led_CH3 = (int)ChannelType.Ch3;
            public const int Led_CH4 = (int)ChannelType.Ch4;
            public const int Led_CH5 = (int)ChannelType.Ch5;
            public const int Led_CH6 = (int)ChannelType.Ch6;
            public const int Led_CH7 = (int)ChannelType.Ch7;
            public const int Led_CH8 = (int)ChannelType.Ch8;
        }
        //점등/소등
        public enum OnOffType
        {
            /// <summary>
            /// TypeOff is 0, so an OnOffType field left at its default reads as off. The builders
            /// send the state as the digit after 'L': 1 for on, 0 for off.
            /// </summary>
            TypeOff = 0,
            TypeOn = 1,
        }
        //발광모드
        public enum LightType
        {
            /// <summary>
            /// Numbered 0 to 10 in the listed order. The PSB3/PSCC/PD3 builder sends the number as
            /// two digits after 'S', so _1ms (6) goes out as "S06". GetFlashModeStr turns the
            /// number parsed from a status reply back into a label.
            /// </summary>
            Always = 0,
            _40us,
            _80us,
            _120us,
            _200us,
            _600us,
            _1ms,
            _4ms,
            _10ms,
            _20ms,
            _40ms,
        }
        //단위 선택
        public enum UnitChoice
        {
            /// <summary>
            /// Read through the unit property by the PFBR builder and by
            /// CheckReceiveCommand_settingcheck. _10bit (0) sends the dimmer as four digits. _8bit
            /// (1) sends three digits capped at 255 and also shortens the expected length of knob
            /// and command-query replies by one.
            /// </summary>
            _10bit = 0,
            _8bit
        }
        /// <summary>
        /// A snapshot of the send-side mode, channel and values. The reply checkers take it boxed
        /// as a ValueType and cast it back, so the caller must pass a boxed CmdSetting or the cast
        /// throws. Those checkers read only its mode field; the channel they test comes from this
        /// object's channel property.
        /// </summary>
        public struct CmdSetting
        {
            public int mode;         //모드
            public int channel;      //채널
            public int dimmer;       //명도 설정 램프모드
            public int lightMode;    //발광모드 설정 레이저모드
            public OnOffType powerOnOff;    //점등/소등모드

            /// <summary>
            /// Zeroes mode, channel, dimmer and lightMode. With the enum numbering this means
            /// ModeDimmer on Ch1 with flash mode Always, and the lamp state is set to on.
            /// </summary>
            public void initSetting()
            {
                mode = 0;
                channel = 0;
                dimmer = 0;
                lightMode = 0;
                powerOnOff = OnOffType.TypeOn;
            }
        }
        //환경설정 관련
        public enum ProtcolType
        {
            /// <summary>
            /// Only ProtcolEia485 changes behaviour in these methods. Under it, the series builders
            /// append the ID and the checkers allow two more characters. TCP and UDP frames are
            /// built identically.
            /// </summary>
            ProtcolTcpIp = 0,
            ProtcolUdpIp,
            ProtcolEia485,
            
        }

        //send receive return message
        public enum ErrorCode
        {
            /// <summary>
            /// The builders return these directly. The reply checkers return them boxed as Enum, so
            /// a caller compares with Equals or casts back to ErrorCode. The InvalidCh values come
            /// only from ChAll checks, and the InvalidRcv values come from length, checksum or
            /// address checks on replies.
            /// </summary>
            NoError = 0,		            //정상
            InvalidChDimmer,            //디머 채널 X
            InvalidChFlash,             //발광모드 채널 X
            InvalidChCheckStatus,       //상태확인 채널 X
            InvalidRcvLength,           //수신 패킷 길이 오류
            InvalidRcvCommand,          //수신 명령 오류
            InvalidRcvChecksum,         //수신 체크섬 오류
            InvalidRcvOutRange,         //수신 설정 범위 오류
            Timeout,                    //송수신 타임아웃
            NoData,                     //수신 데이터 없음
            InvalidSndCommand           //송신 명령 오류
        }
        //다건 접속
        //실행
        public enum dataActiveType
        {
            TypeOverWrite = 0,
            TypeInsert,
        }
        //구조체
        public struct SessionSetting
        {
            /// <summary>
            /// Groups one session's target (protocol, address or ID, port), the command, comment
            /// and interval, and the received command and its result.
            /// </summary>
            public int lineno;
            public ProtcolType protcol;
            public string ip_id;
            public string rcvport_comport;
            public string sndcommand;
            public string comment;
            public int interval;
            public string datetimedata;
            public string rcvcommand;
            public string commandresult;

            public void initSetting()
            {
                // Numbering starts at 1 rather than 0. Every string is set to empty so no field
                // stays null after initSetting.
                lineno = 1;
                protcol = ProtcolType.ProtcolTcpIp;
                ip_id = "";
                rcvport_comport = "";
                sndcommand = "";
                comment = "";
                interval = 0; 
                datetimedata = "";
                rcvcommand = "";
                commandresult = "";
            }
        }
        //통신 설정
        public enum CommunicationSettingType
        {
            /// <summary>
            /// Stored in communicationSetting as an int. Each value picks one "E" command in
            /// MakeSendCommandComSet; IpSubnetGateWay (6) packs four of them into one frame.
            /// </summary>
            IpAddress = 0,
            SubnetMask,
            ReceivePort,
            DefaultGatWay,
            ReturnAddress,
            ReturnPort,
            IpSubnetGateWay
        }


        //필드변수
        //등록정보

        private int power_series = 0;
        /// <summary>
        /// When true, each builder appends the two-hex-digit sum from GetChecksum before CR LF. The
        /// reply checkers decide whether a checksum is present from the reply length, not from this
        /// flag.
        /// </summary>
        private bool checksum_set = true;
        private ProtcolType protcol_type = ProtcolType.ProtcolTcpIp;
        /// <summary>
        /// The defaults here are repeated in the constructor and again in Init, so a changed
        /// default must be edited in all three places to stay consistent.
        /// </summary>
        private string ip_address = "192.168.0.16";
        private string terminal_ip = "192.168.0.2";
        private int port_no = 40001;
        private int com_port = 1;
        /// <summary>
        /// Sent as two digits after the command under EIA-485. For example, 5 becomes "05", so
        /// values 0 to 99 keep the frame length fixed, while 100 or more adds digits.
        /// </summary>
        private int id_setting = 0;
        private string ip_address_set = "192.168.0.2";
        private int receive_port_no = 40001;
        private string sub_net_mask = "255.255.255.0";
        private string default_gateway = "192.168.0.1";
        private string return_ip_address = "192.168.0.16";
        private int return_port_no = 30001;

        //cmdsetting
        private int cmd_mode = 0;
        private int cmd_channel = 0;
        /// <summary>
        /// dimmer_1, lightmode and power_on_off_1 hold channel 1's values. The numbered fields
        /// further down hold channels 2 to 8, and each builder branch picks the field matching the
        /// channel address.
        /// </summary>
        private int dimmer_1 = 0;
        private int lightmode = 0;
        private OnOffType power_on_off_1 = OnOffType.TypeOn;

        //다건 접속 설정
        private int interval_time = 1000;
        private int data_active_line = 1;
        private dataActiveType dataActiveSetting = dataActiveType.TypeOverWrite; 
        private bool count_unlimited = false;
        private int count_select = 1;
        private bool session_keep_open = false;
        /// <summary>
        /// Has no initializer and is set by neither the constructor nor Init, so it stays null
        /// until assigned through csvFilePath.
        /// </summary>
        private string csv_file_path;

        //disp
        private Rectangle managementMainDisp = new Rectangle(new Point(), new Size());
        private Rectangle multiCommandDisp = new Rectangle(new Point(), new Size());
        private Rectangle communicationSettingDisp = new Rectangle(new Point(), new Size());

        private int dimmer_2 = 0;
        private int dimmer_3 = 0;
        private int dimmer_4 = 0;
        private int dimmer_5 = 0;
        private int dimmer_6 = 0;
        private int dimmer_7 = 0;
        private int dimmer_8 = 0;

        private int lightmode2 = 0;
        private int lightmode3 = 0;
        private int lightmode4 = 0;
        private int lightmode5 = 0;
        private int lightmode6 = 0;
        private int lightmode7 = 0;
        private int lightmode8 = 0;

        /// <summary>
        /// Unlike power_on_off_1, these have no initializer and the constructor does not set them.
        /// They start as TypeOff (0) until Init sets them to TypeOn.
        /// </summary>
        private OnOffType power_on_off_2;
        private OnOffType power_on_off_3;
        private OnOffType power_on_off_4;
        private OnOffType power_on_off_5;
        private OnOffType power_on_off_6;
        private OnOffType power_on_off_7;
        private OnOffType power_on_off_8;


        /// <summary>
        /// Holds a CommunicationSettingType value as an int. Both MakeSendCommandComSet and
        /// CheckReceiveCommandComSet branch on it, so it must not change between building a setting
        /// frame and checking its reply.
        /// </summary>
        private int communication_setting = 0;
        private int command_mode_select_index = 0;
        /// <summary>
        /// Holds a UnitChoice value as an int; 0 means ten-bit.
        /// </summary>
        private int unit_choice = 0;

        //속성
        public int powerSeries
        {
            // Read by MakeSendCommand. CheckReceiveCommand reads the backing field instead, which
            // gives the same value.
            get { return power_series; }
            set { power_series = value; }
        }

        public bool sumCheckEnable
        {
            get { return checksum_set; }
            set { checksum_set = value; }
        }

        public ProtcolType protcol
        {
            get { return protcol_type; }
            set { protcol_type = value; }
        }

        public string ipAddress
        {
            get { return ip_address; }
            set { ip_address = value; }
        }

        public string terminalIp
        {
            get { return terminal_ip; }
            set { terminal_ip = value; }
        }

        public int portNo
        {
            get { return port_no; }
            set { port_no = value; }
        }

        public int comPort
        {
            get { return com_port; }
            set { com_port = value; }
        }

        public int idSetting
        {
            get { return id_setting; }
            set { id_setting = value; }
        }

        public string ipAddressSet
        {
            get { return ip_address_set; }
            set { ip_address_set = value; }
        }

        public int receivePortNo
        {
            get { return receive_port_no; }
            set { receive_port_no = value; }
        }

        public string subNetMask
        {
            get { return sub_net_mask; }
            set { sub_net_mask = value; }
        }

        public string defaultGateway
        {
            get { return default_gateway; }
            set { default_gateway = value; }
        }

        public string returnIpAddress
        {
            get { return return_ip_address; }
            set { return_ip_address = value; }
        }

        public int returnPortNo
        {
            get { return return_port_no; }
            set { return_port_no = value; }
        }

        public int interval
        {
            get { return interval_time; }
            set { interval_time = value; }
        }

        public int dataActiveLine
        {
            get { return data_active_line; }
            set { data_active_line = value; }
        }

        public dataActiveType dataActiveSet
        {
            get { return dataActiveSetting; }
            set { dataActiveSetting = value; }
        }

        public bool countUnlimited
        {
            get { return count_unlimited; }
            set { count_unlimited = value; }
        }

        public int countSelect
        {
            get { return count_select; }
            set { count_select = value; }
        }

        public bool sessionKeepOpen
        {
            get { return session_keep_open; }
            set { session_keep_open = value; }
        }

        public string csvFilePath
        {
            get { return csv_file_path; }
            set { csv_file_path = value; }
        }

        public Rectangle ManagementMainDisplay
        {
            get { return managementMainDisp; }
            set { managementMainDisp = value; }
        }

        public Rectangle MultiCommandDisplay
        {
            get { return multiCommandDisp; }
            set { multiCommandDisp = value; }
        }

        public Rectangle CommunicationSettingDisplay
        {
            get { return communicationSettingDisp; }
            set { communicationSettingDisp = value; }
        }

        public int mode
        {
            get { return cmd_mode; }
            set { cmd_mode = value; }
        }

        public int channel
        {
            get { return cmd_channel; }
            set { cmd_channel = value; }
        }

        public int dimmer
        {
            // Channel 1's dimmer value. The PSB3/PSCC/PD3 builder pads it to three digits, and it
            // is the only dimmer value the PFBR builder sends.
            get { return dimmer_1; }
            set { dimmer_1 = value; }
        }

        public int dimmer2
        {
            get { return dimmer_2; }
            set { dimmer_2 = value; }
        }

        public int dimmer3
        {
            get { return dimmer_3; }
            set { dimmer_3 = value; }
        }

        public int dimmer4
        {
            get { return dimmer_4; }
            set { dimmer_4 = value; }
        }

        public int dimmer5
        {
            get { return dimmer_5; }
            set { dimmer_5 = value; }
        }

        public int dimmer6
        {
            get { return dimmer_6; }
            set { dimmer_6 = value; }
        }

        public int dimmer7
        {
            get { return dimmer_7; }
            set { dimmer_7 = value; }
        }

        public int dimmer8
        {
            get { return dimmer_8; }
            set { dimmer_8 = value; }
        }

        public int lightMode
        {
            get { return lightmode; }
            set { lightmode = value; }
        }

        public int lightMode2
        {
            get { return lightmode2; }
            set { lightmode2 = value; }
        }

        public int lightMode3
        {
            get { return lightmode3; }
            set { lightmode3 = value; }
        }

        public int lightMode4
        {
            get { return lightmode4; }
            set { lightmode4 = value; }
        }

        public int lightMode5
        {
            get { return lightmode5; }
            set { lightmode5 = value; }
        }

        public int lightMode6
        {
            get { return lightmode6; }
            set { lightmode6 = value; }
        }

        public int lightMode7
        {
            get { return lightmode7; }
            set { lightmode7 = value; }
        }

        public int lightMode8
        {
            get { return lightmode8; }
            set { lightmode8 = value; }
        }

        public OnOffType powerOnOff
        {
            get { return power_on_off_1; }
            set { power_on_off_1 = value; }
        }

        public OnOffType powerOnOff2
        {
            get { return power_on_off_2; }
            set { power_on_off_2 = value; }
        }

        public OnOffType powerOnOff3
        {
            get { return power_on_off_3; }
            set { power_on_off_3 = value; }
        }

        public OnOffType powerOnOff4
        {
            get { return power_on_off_4; }
            set { power_on_off_4 = value; }
        }

        public OnOffType powerOnOff5
        {
            get { return power_on_off_5; }
            set { power_on_off_5 = value; }
        }

        public OnOffType powerOnOff6
        {
            get { return power_on_off_6; }
            set { power_on_off_6 = value; }
        }

        public OnOffType powerOnOff7
        {
            get { return power_on_off_7; }
            set { power_on_off_7 = value; }
        }

        public OnOffType powerOnOff8
        {
            get { return power_on_off_8; }
            set { power_on_off_8 = value; }
        }

        public int communicationSetting
        {
            get { return communication_setting; }
            set { communication_setting = value; }
        }

        public int commandmodeselectindex
        {
            get { return command_mode_select_index; }
            set { command_mode_select_index = value; }
        }

        public int unit
        {
            get { return unit_choice; }
            set { unit_choice = value; }
        }

        //생성자
        public ClsData()
        {
            // Sets the same values as the field initializers, this time through the properties.
            // Only channel 1's dimmer, flash mode and on/off are touched here, so channels 2 to 8
            // keep their field defaults; their on/off fields therefore start as TypeOff.
            powerSeries = 0;
            sumCheckEnable = true;
            protcol = ProtcolType.ProtcolTcpIp;
            ipAddress = "192.168.0.16";
            terminalIp = "192.168.0.2";
            portNo = 40001;
            comPort = 1;
            idSetting = 0;
            ipAddressSet = "192.168.0.2";
            subNetMask = "255.255.255.0";
            receivePortNo = 40001;
            defaultGateway = "192.168.0.1";
            returnIpAddress = "192.168.0.16";
            returnPortNo = 30001;

            mode = 0;
            channel = 0;
            dimmer = 0;
            lightMode = 0;
            powerOnOff = OnOffType.TypeOn;

            interval = 1000;
            dataActiveLine = 1;
            dataActiveSet = dataActiveType.TypeOverWrite;
            countUnlimited = false;
            countSelect = 1;
            sessionKeepOpen = false;
        }

        /// <summary>
        /// Restores each value the constructor sets. It also resets channels 2 to 8, so every
        /// dimmer and flash mode becomes 0 and every on/off becomes TypeOn. communicationSetting,
        /// commandmodeselectindex, unit, csvFilePath and the three rectangles are left as they are.
        /// </summary>
        public void Init()
        {
            powerSeries = 0;
            sumCheckEnable = true;
            protcol = ProtcolType.ProtcolTcpIp;
            ipAddress = "192.168.0.16";
            terminalIp = "192.168.0.2";
            portNo = 40001;
            comPort = 1;
            idSetting = 0;
            ipAddressSet = "192.168.0.2";
            subNetMask = "255.255.255.0";
            receivePortNo = 40001;
            defaultGateway = "192.168.0.1";
            returnIpAddress = "192.168.0.16";
            returnPortNo = 30001;

            mode = 0;
            channel = 0;
            dimmer = 0; 
            dimmer2 = 0;
            dimmer3 = 0;
            dimmer4 = 0;
            dimmer5 = 0;
            dimmer6 = 0;
            dimmer7 = 0;
            dimmer8 = 0;

            lightMode = 0;
            lightMode2 = 0;
            lightMode3 = 0;
            lightMode4 = 0;
            lightMode5 = 0;
            lightMode6 = 0;
            lightMode7 = 0;
            lightMode8 = 0;
            
            powerOnOff = OnOffType.TypeOn;
            powerOnOff2 = OnOffType.TypeOn;
            powerOnOff3 = OnOffType.TypeOn;
            powerOnOff4 = OnOffType.TypeOn;
            powerOnOff5 = OnOffType.TypeOn;
            powerOnOff6 = OnOffType.TypeOn;
            powerOnOff7 = OnOffType.TypeOn;
            powerOnOff8 = OnOffType.TypeOn;

            interval = 1000;
            dataActiveLine = 1;
            dataActiveSet = dataActiveType.TypeOverWrite;
            countUnlimited = false;
            countSelect = 1;
            sessionKeepOpen = false;
        }

        //송신 명령 생성
        public ErrorCode MakeSendCommand(ref string strret, ref string comment)
        {
            // Picks the builder by series: powerSeries equal to PFBR (3) goes to
            // MakeSendCommandPFBR, and anything else to MakeSendCommandPSB3_PSCC_PD3. The PFBR
            // builder returns NoError after building, so an error code from here comes from the
            // ChAll checks in the other builder.
            ErrorCode ret = ErrorCode.NoError;

            if ((int)PowerType.PowerSeriesPFBR == powerSeries)
            {
                ret = this.MakeSendCommandPFBR(ref strret, ref comment);
            }
            else
            {
                ret = this.MakeSendCommandPSB3_PSCC_PD3(ref strret, ref comment);
            }

            return ret;
        }

        //송신 명령 생성
        public ErrorCode MakeSendCommandPSB3_PSCC_PD3(ref string strret, ref string comment)
        {
            // Builds one frame for channel-addressed supplies. The switch chooses address and
            // command from mode and channel, then the protocol adds the ID and checksum_set adds
            // the sum. For example, ModeDimmer on channel 2 with dimmer3 = 100 over TCP gives body
            // "@02F100". Its byte sum is 377 = 0x179, so the checksum is "79" and strret is
            // "@02F10079" plus CR LF. strret and comment are cleared first, so an early error
            // return leaves both empty.
            string command;
            string strcom = "@";
            string addr_tmp = null;
            string check_sum = null;

            strcom = "@";
            command = "";
            addr_tmp = "";
            check_sum = "";
            strret = "";
            comment = "";

            //송신명령
            strcom = "@";

            switch (mode)
            {
                case (int)ModeType.ModeDimmer:
                if ((int)ChannelType.ChAll == channel)		       //채널 지정
                {
                    return ErrorCode.InvalidChDimmer;
                }
                
                // Two-digit address from the zero-based channel. With ChAll refused, a valid
                // channel gives "00" to "07" and selects the matching numbered dimmer field. A
                // channel above 8 matches no branch and leaves the command empty.
                addr_tmp = string.Format("{0:00}", channel);

                if ("00" == addr_tmp)
                {
                    // Zero-pads to three digits, so 5 becomes "F005". Values above 999 keep all
                    // their digits and lengthen the frame.
                    command = "F" + string.Format("{0:000}", dimmer);
                    comment = GetChannelStr(channel) + " 조광 " + string.Format("{0:000}", dimmer);
                }
                else if ("01" == addr_tmp)
                {
                    command = "F" + string.Format("{0:000}", dimmer2);
                    comment = GetChannelStr(channel) + " 조광 " + string.Format("{0:000}", dimmer2);

                }
                else if ("02" == addr_tmp)
                {
                    command = "F" + string.Format("{0:000}", dimmer3);
                    comment = GetChannelStr(channel) + " 조광 " + string.Format("{0:000}", dimmer3);
                }
                else if ("03" == addr_tmp)
                {
                    command = "F" + string.Format("{0:000}", dimmer4);
                    comment = GetChannelStr(channel) + " 조광 " + string.Format("{0:000}", dimmer4);

                }
                else if ("04" == addr_tmp)
                {
                    command = "F" + string.Format("{0:000}", dimmer5);
                    comment = GetChannelStr(channel) + " 조광 " + string.Format("{0:000}", dimmer5);

                }
                else if ("05" == addr_tmp)
                {
                    command = "F" + string.Format("{0:000}", dimmer6);
                    comment = GetChannelStr(channel) + " 조광 " + string.Format("{0:000}", dimmer6);

                }
                else if ("06" == addr_tmp)
                {
                    command = "F" + string.Format("{0:000}", dimmer7);
                    comment = GetChannelStr(channel) + " 조광 " + string.Format("{0:000}", dimmer7);

                }
                else if ("07" == addr_tmp)
                {
                    command = "F" + string.Format("{0:000}", dimmer8);
                    comment = GetChannelStr(channel) + " 조광 " + string.Format("{0:000}", dimmer8);
                }
                break;

                case (int)ModeType.ModeLight:
                if ((int)ChannelType.ChAll == channel)		//채널 지정
                {
                    return ErrorCode.InvalidChFlash;
                }
                // Uses the same channel-to-field mapping as the dimmer case, but with the
                // lightMode fields and two digits. For example, _40ms (10) goes out as "S10".
                addr_tmp = string.Format("{0:00}", channel);
                
                if ("00" == addr_tmp)
                {
                    command = "S" + string.Format("{0:00}", lightMode);
                    // The label casts the stored int to LightType. A number outside 0 to 10 gives
                    // an empty label from GetFlashModeStr but is still sent.
                    comment = GetChannelStr(channel) + " 발광 모드 " + GetFlashModeStr((LightType)lightMode);
                }
                else if ("01" == addr_tmp)
                {
                    command = "S" + string.Format("{0:00}", lightmode2);
                    comment = GetChannelStr(channel) + " 발광 모드 " + GetFlashModeStr((LightType)lightmode2);
                }
                else if ("02" == addr_tmp)
                {
                    command = "S" + string.Format("{0:00}", lightmode3);
                    comment = GetChannelStr(channel) + " 발광 모드 " + GetFlashModeStr((LightType)lightmode3);

                }
                else if ("03" == addr_tmp)
                {
                    command = "S" + string.Format("{0:00}", lightmode4);
                    comment = GetChannelStr(channel) + " 발광 모드 " + GetFlashModeStr((LightType)lightmode4);

                }
                else if ("04" == addr_tmp)
                {
                    command = "S" + string.Format("{0:00}", lightmode5);
                    comment = GetChannelStr(channel) + " 발광 모드 " + GetFlashModeStr((LightType)lightmode5);

                }
                else if ("05" == addr_tmp)
                {
                    command = "S" + string.Format("{0:00}", lightmode6);
                    comment = GetChannelStr(channel) + " 발광 모드 " + GetFlashModeStr((LightType)lightmode6);

                }
                else if ("06" == addr_tmp)
                {
                    command = "S" + string.Format("{0:00}", lightmode7);
                    comment = GetChannelStr(channel) + " 발광 모드 " + GetFlashModeStr((LightType)lightmode7);

                }
                else if ("07" == addr_tmp)
                {
                   command = "S" + string.Format("{0:00}", lightmode8);
                   comment = GetChannelStr(channel) + " 발광 모드 " + GetFlashModeStr((LightType)lightmode8);
                }
                break;

                case (int)ModeType.ModePowerOnOff:
                // On/off frames allow ChAll and give it address "FF". Both "FF" and "00" use
                // channel 1's powerOnOff, so an all-channel frame carries channel 1's state.
                if ((int)ChannelType.ChAll == channel) 
                {
                    addr_tmp = "FF";
                }
                else
                {
                    addr_tmp = string.Format("{0:00}", channel);
                }
                
                if ("FF" == addr_tmp || "00" == addr_tmp)
                {
                    if (OnOffType.TypeOn == powerOnOff)
                    {
                        // Formatting 1 with {0:0} gives "1", so the command is "L1" for on and
                        // "L0" for off.
                        command = "L" + string.Format("{0:0}", 1);
                    }
                    else
                    {
                        command = "L" + string.Format("{0:0}", 0);
                    }
                    comment = GetChannelStr(channel) + " " + GetOnOffStr(powerOnOff);
                }
                else if ("01" == addr_tmp)
                {
                    if (OnOffType.TypeOn == powerOnOff2)
                    {
                        command = "L" + string.Format("{0:0}", 1);
                    }
                    else
                    {
                        command = "L" + string.Format("{0:0}", 0);
                    }
                    comment = GetChannelStr(channel) + " " + GetOnOffStr(powerOnOff2);
                }
                else if ("02" == addr_tmp)
                {
                    if (OnOffType.TypeOn == powerOnOff3)
                    {
                        command = "L" + string.Format("{0:0}", 1);
                    }
                    else
                    {
                        command = "L" + string.Format("{0:0}", 0);
                    }
                    comment = GetChannelStr(channel) + " " + GetOnOffStr(powerOnOff3);
                }
                else if ("03" == addr_tmp)
                {
                    if (OnOffType.TypeOn == powerOnOff4)
                    {
                        command = "L" + string.Format("{0:0}", 1);
                    }
                    else
                    {
                        command = "L" + string.Format("{0:0}", 0);
                    }
                    comment = GetChannelStr(channel) + " " + GetOnOffStr(powerOnOff4);
                }
                else if ("04" == addr_tmp)
                {
                    if (OnOffType.TypeOn == powerOnOff5)
                    {
                        command = "L" + string.Format("{0:0}", 1); 
                    }
                    else
                    {
                        command = "L" + string.Format("{0:0}", 0);
                    }
                    comment = GetChannelStr(channel) + " " + GetOnOffStr(powerOnOff5);

                }
                else if ("05" == addr_tmp)
                {
                    if (OnOffType.TypeOn == powerOnOff6)
                    {
                        command = "L" + string.Format("{0:0}", 1);
                    } 
                    else
                    {
                        command = "L" + string.Format("{0:0}", 0);
                    }
                    comment = GetChannelStr(channel) + " " + GetOnOffStr(powerOnOff6);

                }
                else if ("06" == addr_tmp)
                {
                    if (OnOffType.TypeOn == powerOnOff7)
                    {
                        command = "L" + string.Format("{0:0}", 1);
                    } 
                    else
                    {
                        command = "L" + string.Format("{0:0}", 0);
                    }
                    comment = GetChannelStr(channel) + " " + GetOnOffStr(powerOnOff7);

                }
                else if ("07" == addr_tmp)
                {
                    if (OnOffType.TypeOn == powerOnOff8)
                    {
                        command = "L" + string.Format("{0:0}", 1);
                    } 
                    else
                    {
                        command = "L" + string.Format("{0:0}", 0);
                    }
                    comment = GetChannelStr(channel) + " " + GetOnOffStr(powerOnOff8);
                }

                break;

                case (int)ModeType.ModeCheckSettingStatus:
                // A status check needs a single channel. The command is just "M" at that channel's
                // address, and the PSB3/PSCC/PD3 reply checker expects a base length of 14 for its
                // reply.
                if ((int)ChannelType.ChAll == channel)		       //채널 지정
                {
                    return ErrorCode.InvalidChCheckStatus;
                }
                addr_tmp = string.Format("{0:00}", channel);
                command = "M";
                comment = GetChannelStr(channel) + " 설정 상태 확인" ;
                break;

                case (int)ModeType.ModeCheckOverCurrent:
                // Over-current check and channel reset ignore the channel property and use address
                // "00".
                addr_tmp = string.Format("{0:00}", 0);
                command = "C";
                comment = "과전류 확인";
                break;

                case (int)ModeType.ModeInitAllChannel:
                addr_tmp = string.Format("{0:00}", 0);
                command = "R";
                comment = "모든 채널의 초기화";
                break;
            }

            // Under EIA-485 the ID follows the command and comes before any checksum, so the sum
            // covers it. For example, idSetting 3 turns "@02F100" into "@02F10003".
            if (ProtcolType.ProtcolEia485 == protcol)
            {
                string id_str = string.Format("{0:00}", idSetting);
                strret = strcom + addr_tmp + command + id_str;
            }
            //prtocol none
            else
            {
                strret = strcom + addr_tmp + command;
            }

            //exec
            if (checksum_set)
            {
                // GetChecksum runs over the whole body, including '@', before the checksum and CR
                // LF are appended.
                check_sum = this.GetChecksum(strret);
                strret = strret + check_sum + "\r";
                strret = strret + "\n";
            }
            else
            {
                strret = strret + "\r";
                strret = strret + "\n";
            }

            //return errocode
            return ErrorCode.NoError;
        }

        //송신 명령 생성
        public ErrorCode MakeSendCommandPFBR(ref string strret, ref string comment)
        {
            // Builds a PFBR frame. This series has no channel selection here: the address is
            // always "00" and labels say L1 whatever the channel property holds. Modes without
            // command text leave the command empty, giving "@00" plus any ID, checksum and CR LF.
            string command;
            string strcom = "@";
            string addr;
            string check_sum = null;
            string id_tmp = null;

            strcom = "@";
            command = "";
            addr = "00";
            check_sum = "";
            id_tmp = "0";
            strret = "";
            comment = "";

            strcom = "@";

            switch (mode)
            {
                case (int)ModeType.ModeDimmer:

                // In ten-bit mode the dimmer goes out as four digits, so 512 becomes "F0512". In
                // eight-bit mode it goes out as three digits, and anything of 255 or more is sent
                // as 255, so 300 becomes "F255".
                if ((int)UnitChoice._10bit == unit)
                {
                    command = "F" + string.Format("{0:0000}", dimmer);
                    comment = "L1" + " 조광 " + string.Format("{0:0000}", dimmer);
                }       
                else
                {
                    if (255 > dimmer)
                    {
                        command = "F" + string.Format("{0:000}", dimmer);
                        comment = "L1" + " 조광 " + string.Format("{0:000}", dimmer);
                    }
                    else
                    {
                        command = "F" + string.Format("{0:000}", 255);
                        comment = "L1" + " 조광 " + string.Format("{0:000}", 255);
                    }
                }
                break;

                case (int)ModeType.ModeLight:
                break;

                case (int)ModeType.ModePowerOnOff: // power

                // Sends channel 1's powerOnOff only; the numbered on/off fields never reach a PFBR
                // frame.
                if (OnOffType.TypeOn == powerOnOff)
                {
                    command = "L" + string.Format("{0:0}", 1);
                }
                else
                {
                    command = "L" + string.Format("{0:0}", 0);
                }
                comment = "L1" + " " + GetOnOffStr(powerOnOff);

                break;

                case (int)ModeType.ModeCheckSettingStatus:
                break;

                case (int)ModeType.ModeCheckOverCurrent:
                break;

                case (int)ModeType.ModeInitAllChannel:
                break;

                case (int)ModeType.ModeKnobStatus: //노브확인
                // The four queries send fixed text. Over TCP or UDP their bodies are "@00QV",
                // "@00QF", "@00V" and "@00QS". These are the same four strings
                // CheckReceiveCommand_settingcheck compares its sendcmd argument against.
                command = "QV";
                comment = "L1" + " 조작 노브 값 ";
                break;

                case (int)ModeType.ModeCommandStatus: //명령 확인
                command = "QF";
                comment = "L1" + " 명령 설정 ";
                break;

                case (int)ModeType.ModeVersionCheck:
                command = "V";        //버전
                comment = "L1" + " 버전 ";
                break;

                case (int)ModeType.ModeStatusCheck: //상태 확인
                command = "QS";
                comment = "L1" + " 상태 ";
                break;

                case (int)ModeType.ModeErrorReset:
                break;

                default:
                break;

            }

            // Same ID and checksum handling as the other series builder, so frames from both
            // series have the same layout.
            if (ProtcolType.ProtcolEia485 == protcol)
            {
                id_tmp = string.Format("{0:00}", idSetting);
                strret = strcom + addr + command + id_tmp;
            }
            //prtocol none
            else
            {
                strret = strcom + addr + command;
            }

            //merge command code & checksum
            if (checksum_set)
            {
                check_sum = this.GetChecksum(strret);
                strret = strret + check_sum + "\r";
                strret = strret + "\n";
            }
            else
            {
                strret = strret + "\r";
                strret = strret + "\n";
            }

            return ErrorCode.NoError;
        }

        /// <summary>
        /// Dispatches a reply to the series-specific checker by the power_series field, mirroring
        /// MakeSendCommand. rcvcmd, comment and decision are passed by reference, so the chosen
        /// checker's edits reach the caller. The result is an ErrorCode boxed as Enum.
        /// </summary>
        public Enum CheckReceiveCommand(ref string rcvcmd, ref string comment, ValueType setting, Enum protcolSet, ref string decision)
        {
            Enum ret = null; 

            if((int)PowerType.PowerSeriesPFBR == power_series)
            {
                ret = this.CheckReceiveCommand_PFBR(ref rcvcmd, ref comment, setting, protcolSet, ref decision);
            }
            else
            {
                ret = this.CheckReceiveCommand_PSB3_PSCC_PD3(ref rcvcmd, ref comment, setting, protcolSet, ref decision);
            }

            return ret;
        }

        /// <summary>
        /// Checks replies to the four PFBR query frames, found by comparing sendcmd with exact
        /// strings. On an "O" reply rcvcmd is cut down to the returned value; on a failure it is
        /// overwritten with a message. Past the length and checksum checks NoError is returned
        /// either way, so callers must read rcvcmd to tell a negative reply from a good one.
        /// </summary>
        public Enum CheckReceiveCommand_settingcheck(ref string rcvcmd, string sendcmd, Enum protcolSet)
        {
           string result_cd = null;
           string chk_ret_sum = null;
           string chk_ret = null;
           string chk_sum = null;
           string chk_recmd = null;
           string chk_checksum = null;
           string rcvcmd_checksum = null;
           string rcvcmd_tmp = null;
           string rcvset_tmp = null;
           string ret_check = null;
   
           result_cd = "";
           
           int byte_size = 0;
           // Second accepted base length. Plus one, it gives six characters, the length of a bare
           // negative reply such as "@00N01" with result letter and two-digit code.
           int byte_size2 = 5;

           //수신 명령 error 확인
           if(null == rcvcmd || 0 == rcvcmd.Length)
           {
                rcvcmd = "데이터가 없습니다";
                return ErrorCode.NoData;
           }
           else
           {
                // Knob and command queries expect a base of 7 in ten-bit mode and 6 in eight-bit
                // mode, the version query 6 and the status query 7. Any other sendcmd leaves the
                // base at 0.
                if(sendcmd == "@00QV" || sendcmd == "@00QF")
                {
                    if(unit == (int)UnitChoice._10bit)
                    {
                        byte_size = 7;
                    }
                    else
                    {
                        byte_size = 6;
                    }
                }
                else if(sendcmd == "@00V")
                {
                    byte_size = 6;
                }
                else if(sendcmd == "@00QS")
                {
                    byte_size = 7;
                }
                
                // CR and LF are removed anywhere in the string, not only at the end, before the
                // length is compared.
                rcvcmd = rcvcmd.Replace("\r", "");   //cr 삭제
                rcvcmd = rcvcmd.Replace("\n", "");   //lf 삭제
                
                // Under EIA-485 both accepted bases grow by two, matching the two characters
                // trimmed from positive replies further down.
                if(ProtcolType.ProtcolEia485 == protcol)
                {
                    byte_size += 2;
                    byte_size2 += 2;
                }

                // A length of base + 3 means a two-character checksum ends the reply, recomputed
                // over everything before it; base + 1 passes unchecked. For example, ten-bit QV
                // over TCP accepts 10 characters with checksum or 8 without. An 8-character reply
                // hits the base + 1 branch before the byte_size2 + 3 branch, so it is not
                // checksum-checked.
                if(byte_size + 3 == rcvcmd.Length)
                {
                    chk_recmd = rcvcmd.Substring(rcvcmd.Length - 2, 2);
                    chk_ret = rcvcmd.Substring(0, rcvcmd.Length - 2);

                    //checksum 산출 확인
                    chk_ret_sum = GetChecksum(chk_ret);

                    if(chk_recmd != chk_ret_sum)
                    {
                        return ErrorCode.InvalidRcvChecksum;
                    }
                }
                else if(byte_size + 1 == rcvcmd.Length) 
                {
                    // 아스키 인터페이스
                }
                else if(byte_size2 + 1 == rcvcmd.Length)
                {
                    // 아스키 인터페이스
                }
                else if(byte_size2 + 3 == rcvcmd.Length) 
                {
                    // Same checksum test for the second base: the last two characters must equal
                    // GetChecksum of the rest.
                    chk_checksum = rcvcmd.Substring(rcvcmd.Length - 2, 2);
                    chk_sum = rcvcmd.Substring(0, rcvcmd.Length - 2);

                    //checksum 산출 확인
                    rcvcmd_checksum = GetChecksum(chk_sum);

                    if(chk_checksum != rcvcmd_checksum)
                    {
                        return ErrorCode.InvalidRcvChecksum;
                    }
                }
                else
                {
                    return ErrorCode.InvalidRcvLength;
                }
                
                //결과치 확인
                result_cd = rcvcmd.Substring(3, 1);
                
                //ok 확인 //버전체크 //상태확인 //명령어확인
                if(sendcmd == "@00QV" || sendcmd == "@00QF")
                {
                    // Index 3 holds the result letter: "O" for success, "N" for a negative reply
                    // with a two-digit code at indexes 4 and 5.
                    if (result_cd == "O")
                    {
                        // Dropping the first four characters leaves the value and anything after
                        // it, so "@00O0512" becomes "0512". Under EIA-485 two more characters are
                        // removed right after the value: at index 4 for ten-bit and at 3 for
                        // eight-bit, matching the value widths.
                        rcvcmd = rcvcmd.Remove(0, 4);
                        
                        if(unit == (int)UnitChoice._10bit)
                        {
                            if(ProtcolType.ProtcolEia485.Equals(protcolSet))
                            {
                                rcvcmd = rcvcmd.Remove(4, 2);
                            }
                        }
                        else
                        {
                            if(ProtcolType.ProtcolEia485.Equals(protcolSet))
                            {
                                rcvcmd = rcvcmd.Remove(3, 2);
                            }
                        }

                        return ErrorCode.NoError;
                    }
                    else if (result_cd == "N")
                    { 
                        // Codes 01, 02 and 03 become messages. Any other code leaves rcvcmd as
                        // received, minus CR and LF.
                        rcvset_tmp = rcvcmd.Substring(4, 2);
                        if (rcvset_tmp == "01")
                        {
                            rcvcmd = "명령 불량 오류";
                        }
                        else if (rcvset_tmp == "02")
                        {
                            rcvcmd = "체크섬 오류";
                        }
                        else if (rcvset_tmp == "03")
                        {
                            rcvcmd = "설정 범위를 벗어난 오류";
                        }
                    }
                    else
                    {
                        rcvcmd = "이상 명령 오류";
                    }
                }
                else if(sendcmd == "@00V")
                {
                    if (result_cd == "O")
                    {
                        // The version value is what follows the first four characters. Under
                        // EIA-485, judged here by the protcol property, two characters at index 3
                        // are removed.
                        rcvcmd = rcvcmd.Remove(0, 4);
                        
                        if(ProtcolType.ProtcolEia485 == protcol)
                        {
                            rcvcmd = rcvcmd.Remove(3, 2);
                        }

                        return ErrorCode.NoError;
                    }
                    else if (result_cd == "N")
                    {
                        ret_check = rcvcmd.Substring(4, 2);
                        if (ret_check == "01")
                        {
                            rcvcmd = "명령 불량 오류";
                        }
                        else if (ret_check == "02")
                        {
                            rcvcmd = "체크섬 오류";
                        }
                        else if (ret_check == "03")
                        {
                            rcvcmd = "설정 범위를 벗어난 오류";
                        }
                    }
                    else
                    {
                        rcvcmd = "이상 명령 오류";
                    }
                }
                else if(sendcmd == "@00QS")
                {
                    if (result_cd == "O")
                    {
                        // Status value: under EIA-485 two characters at index 4 of the remainder
                        // are removed, as for the ten-bit knob reply.
                        rcvcmd = rcvcmd.Remove(0, 4);
                        
                        if(ProtcolType.ProtcolEia485.Equals(protcolSet))
                        {
                            rcvcmd = rcvcmd.Remove(4, 2);
                        }
                        
                        return ErrorCode.NoError;
                    }
                    else if (result_cd == "N")
                    {
                        rcvcmd_tmp = rcvcmd.Substring(4, 2);
                        if (rcvcmd_tmp == "01")
                        {
                            rcvcmd = "명령 불량 오류";
                        }
                        else if (rcvcmd_tmp == "02")
                        {
                            rcvcmd = "체크섬 오류";
                        }
                        else if (rcvcmd_tmp == "03")
                        {
                            rcvcmd = "설정 범위를 벗어난 오류";
                        }
                    }
                    else
                    {
                        rcvcmd = "이상 명령 오류";
                    }
                }
                else
                {
                    // A sendcmd matching none of the four queries still gets through the length
                    // check with base 0. rcvcmd is then replaced by an error message while NoError
                    // is returned.
                    rcvcmd = "이상 명령 오류";
                }
                
                //return errorcode
                return ErrorCode.NoError;
            } 
        }

        /// <summary>
        /// Checks a reply to a PFBR frame. A result letter "O" at index 3 returns NoError at once,
        /// before any length or checksum test. Other replies go through the length rules, and in
        /// dimmer and power modes get an NG reason from the code at indexes 4 and 5. comment and
        /// decision are always written: decision starts as "×" and becomes "○" only on success.
        /// </summary>
        public Enum CheckReceiveCommand_PFBR(ref string rcvcmd, ref string comment, ValueType setting, Enum protcolSet, ref string decision)
        {
            string resultCode;
            int setcmd_size;
            int setcmd_size2 = 5; 

            string wk_temp;
            string checksum_cal;
            string resultStr;
            string wk;
            string wk2;
            string wk3;

            wk = "";
            wk2 ="" ;
            checksum_cal = "";

            setcmd_size = 0;

            // A null or empty reply counts as no data: comment gets a fixed text and decision the
            // failure mark.
            if (rcvcmd == null || rcvcmd.Length == 0)
            {
                comment = "시간";
                decision = "×";
                return ErrorCode.NoData;
            }
            else
            {
                comment = "";
                decision = "×";

                // Read before CR and LF are removed and before any length check, so the reply
                // needs at least four characters at this point.
                resultCode = rcvcmd.Substring(3, 1);

                if (resultCode == "O")
                {
                    comment = "OK";
                    decision = "○";
                    return ErrorCode.NoError;
                }

                // Dimmer and power replies have base length 3; every other mode keeps 0. The ChAll
                // test reads this object's channel property, not the setting's.
                if (((CmdSetting)setting).mode == (int)ModeType.ModeDimmer || ((CmdSetting)setting).mode == (int)ModeType.ModePowerOnOff)
                {
                    if ((int)ChannelType.ChAll == channel)		       //채널 지정
                    {
                        return ErrorCode.InvalidChDimmer;
                    }

                    setcmd_size = 3;
                }

                rcvcmd = rcvcmd.Replace("\r", "");   //cr 삭제
                rcvcmd = rcvcmd.Replace("\n", "");   //lf 삭제

                // protcolSet arrives boxed as Enum, so it is compared with Equals. A value of a
                // different enum type never matches, even with the same number.
                if (ProtcolType.ProtcolEia485.Equals(protcolSet))
                {
                    setcmd_size += 2;
                    setcmd_size2 += 2;
                }

                //checksum값 확인
                if (setcmd_size + 3 == rcvcmd.Length || setcmd_size2 + 3 == rcvcmd.Length)
                {
                    wk = rcvcmd.Substring(rcvcmd.Length - 2, 2);
                    wk_temp = rcvcmd.Substring(0, rcvcmd.Length - 2);

                    checksum_cal = GetChecksum(wk_temp);

                    if (wk != checksum_cal)
                    {
                        comment = "수신 체크섬 오류";
                        return ErrorCode.InvalidRcvChecksum;
                    }
                }
                else if (setcmd_size + 1 == rcvcmd.Length || setcmd_size2 + 1 == rcvcmd.Length)
                {
                    //정상 작동
                }
                else
                {
                    comment = "수신 명령 길이 오류";
                    return ErrorCode.InvalidRcvLength;
                }

                // Characters 1 and 2 are the echoed address. "FF" is refused for dimmer and power
                // replies with an out-of-range code.
                wk2 = rcvcmd.Substring(1, 2);
                
                if(ProtcolType.ProtcolEia485.Equals(protcolSet)) 
                {
                    if (((CmdSetting)setting).mode == (int)ModeType.ModeDimmer || ((CmdSetting)setting).mode == (int)ModeType.ModePowerOnOff)
                    {
                        if ("FF" == wk2)
                        {
                            comment = "전 채널 지정할 수없는";
                            return ErrorCode.InvalidRcvOutRange;
                        }
                        if (resultCode == "O")
                        {
                            comment = "OK";
                            decision = "○";
                        }
                        else if (resultCode == "N")
                        {
                            comment = "NG ";
                            decision = "×";
                            // Under EIA-485 the codes 00 to 03 each add their own reason. An
                            // unlisted code leaves comment as "NG ".
                            resultStr = rcvcmd.Substring(4, 2);
                            
                            if (resultStr == "00")
                            {
                                comment = comment + "명령 오류";
                            }
                            else if (resultStr == "01")
                            {
                                comment = comment + "체크섬 오류";
                            }
                            else if (resultStr == "02")
                            {
                                comment = comment + "통신 오류";
                            }
                            else if (resultStr == "03")
                            {
                                comment = comment + "설정 값 범위 오류";
                            }
                        }
                    }
                }
                else
                {
                    if (((CmdSetting)setting).mode == (int)ModeType.ModeDimmer || ((CmdSetting)setting).mode == (int)ModeType.ModePowerOnOff)
                    {
                        if ("FF" == wk2)
                        {
                            comment = "전 채널 지정할 수없는";
                            return ErrorCode.InvalidRcvOutRange;
                        }
                        if (resultCode == "O")	// 채널 Ok 체크
                        {
                            comment = "OK";
                            decision = "○";
                        }
                        else if (resultCode == "N")
                        {
                            comment = "NG ";
                            decision = "×";
                            // Outside EIA-485 only codes 01 and 03 add a reason; 02 or any other
                            // code leaves comment as "NG ".
                            wk3 = rcvcmd.Substring(4, 2);
                            
                            if (wk3 == "01")
                            {
                                comment = comment + "명령 불량 오류";
                            }
                            else if (wk3 == "03")
                            {
                                comment = comment + "설정 범위를 벗어난 오류";
                            }
                        }
                    }
                }
   
                //return errorcode
                return ErrorCode.NoError;
            }
        }

        //retrun command analysis
        public Enum CheckReceiveCommand_PSB3_PSCC_PD3(ref string rcvcmd, ref string comment, ValueType setting, Enum protcolSet, ref string decision)
        {
            // Checks a reply to a PSB3/PSCC/PD3 frame in the mode given by the boxed setting. It
            // picks an expected base length for that mode, checks length and any checksum, then
            // reads the result letter. Per mode it fills comment with OK, an NG reason or decoded
            // status values. Only an empty reply, ChAll, a bad length or checksum, or an "FF"
            // address returns something other than NoError.
            string wk;
            string wk2;
            string wk3;
            string wk4;
            string wk5;
            string wk6;

            string checksum_cal;

            string resultStr;
            LightType index;
            int setcmd_size;
            int setcmd_size2 = 5; 

            setcmd_size = 0; 

            if (rcvcmd == null || rcvcmd.Length == 0)
            {
                comment = "시간";
                decision = "×";
                return ErrorCode.NoData;
            }
            else
            {
                comment = "";
                decision = "×";

                //채널 체크
                if( ((CmdSetting)setting).mode == (int)ModeType.ModeDimmer || ((CmdSetting)setting).mode == (int)ModeType.ModeLight)
                {
                    // Base lengths per mode: 3 for dimmer, flash, power and reset replies, 14 for
                    // a status check and 5 for over-current; any other mode keeps 0. ChAll is
                    // refused by reading this object's channel property.
                    if( (int)ChannelType.ChAll == channel) 
                    {
                        return ErrorCode.InvalidChDimmer;
                    }
                    setcmd_size = 3;
                }
                else if(((CmdSetting)setting).mode == (int)ModeType.ModePowerOnOff || ((CmdSetting)setting).mode == (int)ModeType.ModeInitAllChannel)
                {
                    setcmd_size = 3;
                }
                else if(((CmdSetting)setting).mode == (int)ModeType.ModeCheckSettingStatus)
                {
                    if((int)ChannelType.ChAll == channel) 
                    {
                        return ErrorCode.InvalidChCheckStatus;
                    }
                    setcmd_size = 14;
                    
                }
                else if(((CmdSetting)setting).mode == (int)ModeType.ModeCheckOverCurrent)
                {
                    setcmd_size = 5;
                }
                rcvcmd = rcvcmd.Replace("\r", "");   //cr 삭제
                rcvcmd = rcvcmd.Replace("\n", "");   //lf 삭제

                // EIA-485 adds two to both bases, judged by the protcolSet argument.
                if(ProtcolType.ProtcolEia485.Equals(protcolSet))
                {
                    setcmd_size = setcmd_size + 2;   
                    setcmd_size2 = setcmd_size2 + 2;
                }

                //checksum값 확인
                if(setcmd_size + 3 == rcvcmd.Length || setcmd_size2 + 3 == rcvcmd.Length)
                {
                    wk2 = rcvcmd.Substring(rcvcmd.Length - 2,2);
                    wk = rcvcmd.Substring(0,rcvcmd.Length - 2);

                    //checksum 계산확인
                    checksum_cal = GetChecksum(wk);

                    if(wk2 != checksum_cal)
                    {
                        comment = "수신 체크섬 오류";
                        return ErrorCode.InvalidRcvChecksum;
                    }
                }
                //아스키 처리
                else if(setcmd_size + 1 == rcvcmd.Length || setcmd_size2 + 1 == rcvcmd.Length)
                {
                    //정상 작동
                }
                //각 명령 길이 오류
                else
                {
                    comment = "수신 명령 길이 오류";
                    return ErrorCode.InvalidRcvLength;
                }

                // wk3 is the echoed address at indexes 1 and 2, and wk5 the result letter at index
                // 3.
                wk3 = rcvcmd.Substring(1,2);
                wk5 = rcvcmd.Substring(3,1);
                
                if(((CmdSetting)setting).mode == (int)ModeType.ModeDimmer || ((CmdSetting)setting).mode == (int)ModeType.ModeLight)
                {
                    // "FF" is refused only for dimmer and flash replies. Power replies are judged
                    // by result letter alone, since the builder sends "FF" for all-channel on/off.
                    if("FF" == wk3)
                    {
                        comment = "전 채널 지정할 수없는";
                        return ErrorCode.InvalidRcvOutRange;
                    }
                    if(wk5 == "O")	
                    {
                        comment = "OK";
                        decision = "○";
                    }
                    else if(wk5 == "N")
                    {
                        comment = "NG ";
                        decision = "×";
                        // Negative replies carry a two-digit code at indexes 4 and 5. Codes 01, 02
                        // and 03 add a reason; any other code leaves comment as "NG ".
                        wk = rcvcmd.Substring(4,2);

                        if(wk == "01")
                        {
                            comment = comment + "명령 불량 오류";
                        }
                        else if(wk == "02")
                        {
                            comment = comment + "체크섬 오류";
                        }
                        else if(wk == "03")
                        {
                            comment = comment + "설정 범위를 벗어난 오류";
                        }
                    }
                }
                else if(((CmdSetting)setting).mode == (int)ModeType.ModePowerOnOff)
                {
                    if(wk5 == "O")
                    {
                        comment = "OK";
                        decision = "○";
                    }
                    else if(wk5 == "N")
                    {
                        comment = "NG ";
                        decision = "×";
                        wk2 = rcvcmd.Substring(4,2);

                        if(wk2 == "01")
                        {
                            comment = comment + "명령 불량 오류";
                        }
                        else if(wk2 == "02")
                        {
                            comment = comment + "체크섬 오류";
                        }
                        else if( wk2 == "03")
                        {
                            comment = comment + "설정 범위를 벗어난 오류";
                        }
                    }
                }
                else if(((CmdSetting)setting).mode == (int)ModeType.ModeCheckSettingStatus)
                {
                    if(wk5 =="O")
                    {
                        comment = "OK";
                        decision = "○";
                        // The positive status layout, by index after CR LF removal, is: 5 to 7 the
                        // three-digit dimmer, 10 and 11 the two-digit flash mode, 14 the on/off
                        // digit. For example, a flash field "06" parses to 6, which is _1ms, and
                        // an on/off digit "1" appends the on text.
                        wk4 = rcvcmd.Substring(5,3);
                        wk3 = rcvcmd.Substring(10,2);
                        wk6 = rcvcmd.Substring(14,1);

                        // int.Parse throws FormatException if the two characters are not digits. A
                        // number outside 0 to 10 gives an empty flash label rather than an error.
                        index = (LightType)int.Parse(wk3);

                        resultStr = "";

                        if(wk6 == "0") 
                        {
                            resultStr = " 꺼짐";
                        }
                        else if(wk6 == "1")
                        {
                            resultStr = " 점등";
                        }

                        comment = comment + " 조광" + wk4 + " 발광" + GetFlashModeStr(index) + resultStr; 
                    }
                    else if(wk5 == "N")
                    {
                        comment = "NG ";
                        decision = "×";
                        wk4 = rcvcmd.Substring(4,2);
                        
                        if(wk4 == "01")
                        {
                            comment = comment + "명령 불량 오류";
                        }
                        else if(wk4 == "02")
                        {
                            comment = comment + "체크섬 오류";
                        }
                        else if(wk4 == "03")
                        {
                            comment = comment + "설정 범위를 벗어난 오류";
                        }
                    }
                }
                else if(((CmdSetting)setting).mode == (int)ModeType.ModeCheckOverCurrent)
                {
                    if(wk5 == "O")
                    {
                        comment = "OK ";
                        decision = "○";
                        // Over-current code at indexes 4 and 5: "00" adds the normal text and "11"
                        // the abnormal text. Any other pair leaves comment as "OK ".
                        wk = rcvcmd.Substring(4,2);

                        if(wk == "00")
                        {
                            comment = comment + "정상";
                        }
                        else if(wk == "11")
                        {
                            comment = comment + "이상";
                        }
                    }
                    else if(wk5 == "N")
                    {
                        comment = "NG ";
                        decision = "×";
                        wk = rcvcmd.Substring(4,2);

                        if(wk == "01")
                        {
                            comment = comment + "명령 불량 오류";
                        }
                        else if(wk == "02")
                        {
                            comment = comment + "체크섬 오류";
                        }
                        else if(wk == "03")
                        {
                            comment = comment + "설정 범위를 벗어난 오류";
                        }
                    }
                }
                else if(((CmdSetting)setting).mode == (int)ModeType.ModeInitAllChannel)
                {
                    // Reset replies only get OK or NG; the code after "N" is not read.
                    if(wk5 == "O")
                    {
                        comment = "OK";
                        decision = "○";
                    }
                    else if(wk5 == "N")
                    {
                        comment = "NG ";
                        decision = "×";
                    }
                }

                //return errorcode
                return ErrorCode.NoError;
            }
        }

        //송신 명령 생성
        public ErrorCode MakeSendCommandComSet(ref string strret, ref string comment)
        {
            // Builds one network-setting frame for the value chosen by communicationSetting. The
            // address is always "00" and no EIA-485 ID is added. Addresses pass through
            // ClsUtility.ShapeIpAddress before following their code, and ports are padded to five
            // digits, so 502 becomes "00502". A communicationSetting outside the enum leaves
            // address and command empty, giving "@" plus any checksum and CR LF.
            string command;
            string strcom = "@";
            string addr;
            string check_sum = null;

            strcom = "@";
            command = "";
            addr = "";
            check_sum = "";
            strret = "";
            comment = "";

            //송신명령
            strcom = "@";

            if ((int)CommunicationSettingType.IpAddress == communicationSetting)
            {
                addr = "00";
                string chkIp = ClsUtility.ShapeIpAddress(ipAddressSet);
                // Codes sent: E01 address, E02 subnet mask, E03 default gateway, E04 receive port,
                // E05 return address, E06 return port. They are not in enum order: ReceivePort (2)
                // sends E04 and DefaultGatWay (3) sends E03.
                command = "E01" + chkIp;
                comment = "IP주소 설정 " + chkIp;

            }
            else if ((int)CommunicationSettingType.SubnetMask == communicationSetting)
            {
                addr = "00";
                string chkSubNetMask = ClsUtility.ShapeIpAddress(subNetMask);
                command = "E02" + chkSubNetMask;
                comment = "서브넷 마스크 설정 " + chkSubNetMask;
            }
            else if ((int)CommunicationSettingType.ReceivePort == communicationSetting)
            {
                addr = "00";
                string chkRcvPort = string.Format("{0:00000}", receivePortNo);
                command = "E04" + chkRcvPort;
                comment = "수신 포트 설정 " + chkRcvPort;
            }
            else if ((int)CommunicationSettingType.DefaultGatWay == communicationSetting)
            {
                addr = "00";
                string chkDeftaultGateway = ClsUtility.ShapeIpAddress(defaultGateway);
                command = "E03" + chkDeftaultGateway;
                comment = "기본 게이트웨이 설정 " + chkDeftaultGateway;
            }
            else if ((int)CommunicationSettingType.ReturnAddress == communicationSetting)
            {
                addr = "00";
                string chkReturnIpAddress = ClsUtility.ShapeIpAddress(returnIpAddress);
                command = "E05" + chkReturnIpAddress;
                comment = "회신 주소 설정 " + chkReturnIpAddress;
            }
            else if ((int)CommunicationSettingType.ReturnPort == communicationSetting)
            {
                addr = "00";
                string chkReturnPort = string.Format("{0:00000}", returnPortNo);
                command = "E06" + chkReturnPort;
                comment = "회신 포트 설정 " + chkReturnPort;
            }
            else if ((int)CommunicationSettingType.IpSubnetGateWay == communicationSetting)
            {
                addr = "00";
                string chk_ipaddress = ClsUtility.ShapeIpAddress(ipAddressSet);
                string chk_subnet = ClsUtility.ShapeIpAddress(subNetMask);
                string chk_gateway = ClsUtility.ShapeIpAddress(defaultGateway);
                string chk_recport = string.Format("{0:00000}", receivePortNo);
                // The combined setting packs four commands into one string joined by CR LF, in the
                // order E01, E02, E04, E03. Only the first gets the "@00" prefix, and one checksum
                // is later computed over the whole joined text.
                command = "E01" + chk_ipaddress + "\r\n" + "E02" + chk_subnet + "\r\n" +
                          "E04" + chk_recport + "\r\n" + "E03" + chk_gateway;
                comment = "IP 주소" + chk_ipaddress + "\r\n" + "서브넷 마스크" + chk_subnet + "\r\n" +
                          "수신 포트" + chk_recport + "\r\n" + "기본 게이트웨이 " + chk_gateway;
            }
            
            strret = strcom + addr + command;

            //merge command code & checksum
            if(checksum_set)
            {
                // The sum covers the whole frame, including any CR LF embedded by the combined
                // setting, and is taken before the final CR LF is appended.
                check_sum = this.GetChecksum(strret);
                strret = strret + check_sum + "\r";
                strret = strret + "\n";
            }
            else 
            {
                strret = strret + "\r";
                strret = strret + "\n";
            }

            //return errocode
            return ErrorCode.NoError;
        }

        /// <summary>
        /// Checks the reply to a network-setting frame. There is no empty-reply branch, so rcvcmd
        /// must not be null. Lengths 6 or 8 are checked for a checksum and 4 or 6 pass without one,
        /// with no EIA-485 adjustment. The return is NoError unless the length or checksum check
        /// fails.
        /// </summary>
        public ErrorCode CheckReceiveCommandComSet(ref string rcvcmd, ref string comment)
        {
           string wk;
           string wk2;
           string wk5;

           string checksum_cal;
        
           int setcmd_size;
           int setcmd_size2 = 5; 

           setcmd_size = 0;

           comment = "";

            setcmd_size = 3;

            rcvcmd = rcvcmd.Replace("\r", "");   //cr 삭제
            rcvcmd = rcvcmd.Replace("\n", "");   //lf 삭제

            //checksum값 확인
            if(setcmd_size + 3 == rcvcmd.Length || setcmd_size2 + 3 == rcvcmd.Length)
            {
                wk2 = rcvcmd.Substring(rcvcmd.Length - 2,2);
                wk = rcvcmd.Substring(0,rcvcmd.Length - 2);

                //checksum 계산확인
                checksum_cal = GetChecksum(wk);

                if(wk2 != checksum_cal)
                {
                    comment = "수신 체크섬 오류";
                    return ErrorCode.InvalidRcvChecksum;
                }
            }
            //아스키 처리
            else if(setcmd_size + 1 == rcvcmd.Length || setcmd_size2 + 1 == rcvcmd.Length)
            {
                //정상 작동
            }
            //각 명령 길이 오류
            else
            {
                comment = "수신 명령 길이 오류";
                return ErrorCode.InvalidRcvLength;
            }

            wk5 = rcvcmd.Substring(3,1);

            // Only the six single settings get OK or an NG reason. The combined IpSubnetGateWay
            // reply passes the length and checksum checks but leaves comment empty.
            if((int)CommunicationSettingType.IpAddress == communicationSetting ||
               (int)CommunicationSettingType.SubnetMask == communicationSetting ||
               (int)CommunicationSettingType.ReceivePort == communicationSetting ||
               (int)CommunicationSettingType.DefaultGatWay == communicationSetting ||
               (int)CommunicationSettingType.ReturnAddress == communicationSetting ||
               (int)CommunicationSettingType.ReturnPort == communicationSetting
               )
            {
                if(wk5 == "O")	
                {
                    comment = "OK";
                }
                else if(wk5 == "N")
                {
                    comment = "NG ";
                    // The code at indexes 4 and 5 maps 01, 02 and 03 to reasons; any other code
                    // leaves comment as "NG ".
                    wk = rcvcmd.Substring(4,2);

                    if(wk == "01")
                    {
                        comment = comment + "명령 불량 오류";
                    }
                    else if(wk == "02")
                    {
                        comment = comment + "체크섬 오류";
                    }
                    else if(wk == "03")
                    {
                        comment = comment + "설정 범위를 벗어난 오류";
                    }
                }
            }
                
           
            //return errorcode
            return ErrorCode.NoError;
        }

        private string GetChecksum(string strcom)
        {
            int i;
            byte[] strbyte;
            int bytesum = 0;
         
            string checksum_result = null;
            string checksum_result2 = null;
            System.Text.Encoding asciiEnc = System.Text.Encoding.ASCII;

            strbyte = asciiEnc.GetBytes(strcom);

            //byte add
            for(i=0; i < strbyte.Length; i++)
            {
                bytesum = bytesum + strbyte[i];
            }

            //get sum
            checksum_result2 = bytesum.ToString("X2");

            // "X2" always yields at least two digits, so taking the last two works for any
            // non-negative sum. A sum of 10 gives "0A".
            checksum_result = checksum_result2.Substring(checksum_result2.Length - 2, 2);

            return checksum_result;
        }

        /// <summary>
        /// Maps each LightType to a display label. A value outside the enum falls through every
        /// case and returns an empty string.
        /// </summary>
        private string GetFlashModeStr(LightType light)
        {
            string ret = "";

            switch(light)
            {
                case LightType.Always:
                    ret = "상시 발광";
                break;

                case LightType._40us:
                    ret = "40μs";
                break;

                case LightType._80us:
                    ret = "80μs";
                break;

                case LightType._120us:
                    ret = "120μs";
                break;

                case LightType._200us:
                    ret = "200μs";
                break;

                case LightType._600us:
                    ret = "600μs";
                break;

                case LightType._1ms:
                    ret = "1ms";
                break;

                case LightType._4ms:
                    ret = "4ms";
                break;

                case LightType._10ms:
                    ret = "10ms";
                break;

                case LightType._20ms:
                    ret = "20ms";
                break;

                case LightType._40ms:
                    ret = "40ms";
                break;                        
            }

            return ret;
        }

        /// <summary>
        /// Maps a zero-based channel to its label: 0 gives "L1" through 7 giving "L8", and 8
        /// (ChAll) gives the all-channels text. Other numbers return an empty string.
        /// </summary>
        private string GetChannelStr(int c)
        {
            string ret = "";

            switch(c)
            {
                case 0:
                    ret = "L1";
                break;

                case 1:
                    ret = "L2";
                break;

                case 2:
                    ret = "L3";
                break;

                case 3:
                    ret = "L4";
                break;

                case 4:
                    ret = "L5";
                break;

                case 5:
                    ret = "L6";
                break;

                case 6:
                    ret = "L7";
                break;

                case 7:
                    ret = "L8";
                break;

                case 8:
                    ret = "모든 채널";
                break;
            }

            return ret;
        }

        /// <summary>
        /// Returns "OFF" or "ON"; an undefined OnOffType value returns an empty string.
        /// </summary>
        private string GetOnOffStr(OnOffType onoff)
        {
            string ret = "";

            switch(onoff)
            {
                case OnOffType.TypeOff:
                    ret = "OFF";
                break;

                case OnOffType.TypeOn:
                    ret = "ON";
                break;
            }

            return ret;
        }

        /// <summary>
        /// Appends the first two channels' on/off states as digits joined by '/', reading only
        /// powerOnOff and powerOnOff2. For example, channel 1 on and channel 2 off appends "1/0".
        /// </summary>
        private void OnOffCheck(ref string strcmd)
        {
            if(OnOffType.TypeOn == powerOnOff)
            {
                strcmd = strcmd + string.Format("{0:0}", 1) + "/";
            }
            else
            {
                strcmd = strcmd + string.Format("{0:0}", 0) + "/";
            }
          
            if(OnOffType.TypeOn == powerOnOff2)
            {
                strcmd = strcmd + string.Format("{0:0}", 1);
            }
            else
            {
                strcmd = strcmd + string.Format("{0:0}", 0);
            }
        }
    }
}
