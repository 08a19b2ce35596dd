/// <summary>
/// Nullable flags let a profile leave an option unset rather than forcing true or false.
/// </summary>
internal interface IConnectionProfile
{
    string GetHostName();
    string GetUserName();
    void SetUserName(string p0);
    string GetDomainName();
    void SetDomainName(string p0);
    string GetPassword();
    string GetConfirmPassword();
    string GetAuthority();
    bool? GetUseCurrentUser();
    bool? GetSavePassword();
    bool? GetAutoConnect();
    uint? GetTimeoutSeconds();
    uint? GetRetryCount();
    string[] GetTags();
    AccountKind GetSecurityOptions();
    bool? GetAllowAnonymous();
    void SetAllowAnonymous(bool? p0);
    bool? GetEnableCompression();
    bool? GetEnableEncryption();
    bool? GetRequireSignature();
    void SetRequireSignature(bool? p0);
    string GetDescription();
    string GetLabel();
    void SetLabel(string p0);
    void Reset();
    void SetComment(string p0);
    void Clear();
    void Save();
}
