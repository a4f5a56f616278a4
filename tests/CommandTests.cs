/*
 * Builds commands through ClsData.MakeSendCommand and MakeSendCommandComSet and passes reply
 * strings through the CheckReceiveCommand variants, asserting the exact text, error code, comment
 * and decision each gives, without opening a socket. Every expected checksum here is the low byte
 * of the ASCII sum of the characters before it, written as two hex digits. The two private helpers
 * give each test fresh comment and command strings and, for replies, a new ClsData whose default
 * protocol is passed along. ClsUtility's address helpers are checked separately at the end.
 */
using System;
using LightControlVELRANEX_Library;
using Xunit;

// Commands and replies as ClsData and ClsUtility build and decode them; no socket is opened here.
public class CommandTests
{
    /// <summary>
    /// MakeSendCommand fills command and comment by ref and reports failure only through the
    /// returned ErrorCode, so tests check that code before the text.
    /// </summary>
    private static ClsData.ErrorCode Make(ClsData data, out string command)
    {
        string comment = "";
        command = "";
        return data.MakeSendCommand(ref command, ref comment);
    }

    /// <summary>
    /// Only the mode of the CmdSetting is set, and the reply is decoded under whatever protocol a
    /// new ClsData starts with.
    /// </summary>
    private static Enum Decode(string reply, int mode, out string comment, out string decision)
    {
        ClsData data = new ClsData();
        ClsData.CmdSetting setting = new ClsData.CmdSetting();
        setting.mode = mode;
        comment = "";
        decision = "";
        return data.CheckReceiveCommand(ref reply, ref comment, setting, data.protcol, ref decision);
    }

    [Fact]
    public void DimmerCommand_OfPowerSeriesPD3_CarriesThatChannelsDimmerAndChecksum()
    {
        ClsData data = new ClsData();
        data.channel = ClsData.Led1_5ch.Led_CH3;
        data.dimmer3 = 55;
        string command;
        Assert.Equal(ClsData.ErrorCode.NoError, Make(data, out command));
        // Channel 3 is addressed as 02 and the dimmer is written as three digits, 055; the ASCII
        // sum of "@02F055" is 386, whose low byte 130 is 0x82.
        Assert.Equal("@02F05582\r\n", command);
    }

    [Fact]
    public void AllChannels_AreRefusedForDimmer_AndAddressedFFForPowerOff()
    {
        ClsData data = new ClsData();
        data.channel = (int)ClsData.ChannelType.ChAll;
        string command;
        // ChAll is refused in the starting mode, but the power command accepts it and addresses it
        // as FF; "@FFL0" sums to 328, low byte 72, so the checksum is 48.
        Assert.Equal(ClsData.ErrorCode.InvalidChDimmer, Make(data, out command));

        data.mode = (int)ClsData.ModeType.ModePowerOnOff;
        data.powerOnOff = ClsData.OnOffType.TypeOff;
        Assert.Equal(ClsData.ErrorCode.NoError, Make(data, out command));
        Assert.Equal("@FFL048\r\n", command);
    }

    [Fact]
    public void Eia485_PutsTheIdBeforeTheChecksum_AndNoChecksumWhenItIsDisabled()
    {
        ClsData data = new ClsData();
        data.protcol = ClsData.ProtcolType.ProtcolEia485;
        data.idSetting = 3;
        data.dimmer = 100;
        string command;
        Make(data, out command);
        // Under EIA485 the id 3 goes in as 03 after the dimmer 100 and before the checksum;
        // "@00F10003" sums to 474, low byte 218, which is DA.
        Assert.Equal("@00F10003DA\r\n", command);

        data.sumCheckEnable = false;
        Make(data, out command);
        // Turning the check off drops only the two checksum characters; the id stays.
        Assert.Equal("@00F10003\r\n", command);
    }

    [Fact]
    public void PowerSeriesPFBR_SendsTenBitDimmer_AndCapsEightBitAt255()
    {
        ClsData data = new ClsData();
        data.powerSeries = (int)ClsData.PowerType.PowerSeriesPFBR;
        data.dimmer = 1000;
        string command;
        Make(data, out command);
        // The ten-bit dimmer 1000 is sent as four digits; "@00F1000" sums to 423, low byte 167,
        // which is A7.
        Assert.Equal("@00F1000A7\r\n", command);

        data.unit = (int)ClsData.UnitChoice._8bit;
        Make(data, out command);
        // In 8-bit units the same 1000 is capped at 255; "@00F255" sums to 386, so the checksum is
        // again 82.
        Assert.Equal("@00F25582\r\n", command);
    }

    [Fact]
    public void Reply_OkAndNg_AreDecodedToComments()
    {
        string comment, decision;
        Assert.Equal(ClsData.ErrorCode.NoError, Decode("@00OEF\r\n", 0, out comment, out decision));
        Assert.Equal("OK", comment);
        Assert.Equal("○", decision);

        // The decode itself succeeds, so an NG reply still returns NoError, even without a line
        // ending; the refusal shows only in the comment and the × decision. 51 is the checksum of
        // "@00N03".
        Assert.Equal(ClsData.ErrorCode.NoError, Decode("@00N0351", 0, out comment, out decision));
        Assert.Equal("NG 설정 범위를 벗어난 오류", comment);
        Assert.Equal("×", decision);
    }

    [Fact]
    public void Reply_WithBadChecksumWrongLengthOrNoData_IsAnError()
    {
        string comment, decision;
        // "@00O" sums to 239, 0xEF, so FF fails the check; one character after a valid checksum
        // gives a length error, and an empty reply gives NoData.
        Assert.Equal(ClsData.ErrorCode.InvalidRcvChecksum, Decode("@00OFF", 0, out comment, out decision));
        Assert.Equal(ClsData.ErrorCode.InvalidRcvLength, Decode("@00OEFX", 0, out comment, out decision));
        Assert.Equal(ClsData.ErrorCode.NoData, Decode("", 0, out comment, out decision));
    }

    [Fact]
    public void Reply_ToSettingStatus_NamesDimmerFlashModeAndPower()
    {
        string comment, decision;
        // The F100, S03 and L1 fields each become one word of the comment, in that order.
        Decode("@00OF100/S03/L1", (int)ClsData.ModeType.ModeCheckSettingStatus, out comment, out decision);
        Assert.Equal("OK 조광100 발광120μs 점등", comment);
    }

    [Fact]
    public void SettingCheckReply_LeavesTheValueOnly()
    {
        ClsData data = new ClsData();
        string reply = "@00O1.2";
        // On success the reply is cut down by ref to the text after "@00O".
        Assert.Equal(ClsData.ErrorCode.NoError, data.CheckReceiveCommand_settingcheck(ref reply, "@00V", data.protcol));
        Assert.Equal("1.2", reply);
    }

    [Fact]
    public void CommunicationSetting_IpAddressCommand_AndItsReplies()
    {
        ClsData data = new ClsData();
        data.communicationSetting = (int)ClsData.CommunicationSettingType.IpAddress;
        data.ipAddressSet = "192.168.0.2";
        string command = "", comment = "";
        data.MakeSendCommandComSet(ref command, ref comment);
        // Each part of the address is padded to three digits, as ShapeIpAddress does, and placed
        // after E01, followed by the checksum 2D.
        Assert.Equal("@00E01192.168.000.0022D\r\n", command);

        string reply = "@00OEF";
        // Replies to communication settings are decoded into the same OK and NG comments as
        // replies to commands.
        data.CheckReceiveCommandComSet(ref reply, ref comment);
        Assert.Equal("OK", comment);
        reply = "@00N0351";
        data.CheckReceiveCommandComSet(ref reply, ref comment);
        Assert.Equal("NG 설정 범위를 벗어난 오류", comment);

        data.communicationSetting = (int)ClsData.CommunicationSettingType.IpSubnetGateWay;
        data.MakeSendCommandComSet(ref command, ref comment);
        // With subnet and gateway, the command holds several lines: the address line ends in CRLF
        // with no 2D, and the next line starts with E02.
        Assert.StartsWith("@00E01192.168.000.002\r\nE02", command);
    }

    [Fact]
    public void ShapeIpAddress_PadsFourParts_AndRejectsOthers()
    {
        // Each of exactly four numeric parts is left-padded to three digits; three parts, or a
        // part that is not a number, give an empty string.
        Assert.Equal("010.000.000.001", ClsUtility.ShapeIpAddress("10.0.0.1"));
        Assert.Equal("", ClsUtility.ShapeIpAddress("10.0.1"));
        Assert.Equal("", ClsUtility.ShapeIpAddress("10.0.x.1"));
    }

    [Fact]
    public void GetIpAddress_IsEmptyOrAnIPv4Address()
    {
        string address = ClsUtility.GetIpAddress();
        System.Net.IPAddress parsed;
        // The local address depends on the machine, so only its form is checked: either empty or a
        // parsable IPv4 address.
        Assert.True(address == "" || (System.Net.IPAddress.TryParse(address, out parsed)
            && parsed.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork), address);
    }
}
