/// <summary>
/// Declares what a connection profile exposes: host, user, domain, password and confirmation,
/// authority, account kind and several nullable flags and counts, so an implementation can report a
/// setting as absent. Reset, Clear and Save act on the profile as a whole.
/// </summary>
internal interface IConnectionProfile
{
    string GetHostName();
    string GetUserName();
    void SetUserName(string value);
    string GetDomainName();
    void SetDomainName(string value);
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
    void SetAllowAnonymous(bool? value);
    bool? GetEnableCompression();
    bool? GetEnableEncryption();
    bool? GetRequireSignature();
    void SetRequireSignature(bool? value);
    string GetDescription();
    string GetLabel();
    void SetLabel(string value);
    void Reset();
    void SetComment(string value);
    void Clear();
    void Save();
}
