/// <summary>
/// Groups integer codes as constants: server states, server types, registration results, part kinds
/// numbered 0 through 0xc, and error codes. Values repeat across groups, with several of them equal
/// to 0, so a code means something only alongside the group it came from.
/// </summary>
public class GSConst
{
    public const int ServerStateOk = 0;
    public const int ServerStateDown = 1;
    public const int ServerStateExit = 2;
    public const int ServerTypeAuth = 0;
    public const int ServerTypeLobby = 1;
    public const int ServerTypeData = 2;
    public const int RegisterOk = 0;
    public const int RegisterFail = 1;
    public const int PartKindFrame = 0;
    public const int PartKindBody = 1;
    public const int PartKindEngine = 0x2;
    public const int PartKindSuspension = 0x3;
    public const int PartKindOuter = 0x4;
    public const int PartKindTyre = 0x5;
    public const int PartKindTransmission = 0x6;
    public const int PartKindGasoline = 0x7;
    public const int PartKindBrake = 0x8;
    public const int PartKindCharger = 0x9;
    public const int PartKindMuffler = 0xa;
    public const int PartKindWheel = 0xb;
    public const int PartKindSpecial = 0xc;
    public const int ErrorLockAcount = 0;
    public const int ErrorDoubleLogin = 1;
    public const int ErrorServerInfo = 2;
    public const int ErrorAvatarRegisterFail = 3;
}
