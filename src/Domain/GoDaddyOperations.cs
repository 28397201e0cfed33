/*
 * Gives each of the fifteen GoDaddy v1 calls on IGoDaddyApi a string name, one constant per
 * method, each equal to the method name without its Async suffix.
 */
namespace Renrelia.Hostpanel.Plugins.GoDaddy.Domain;

internal static class GoDaddyOperations
{
    public const string GetDomain = "GetDomain";
    public const string CheckAvailability = "CheckAvailability";
    /// <summary>
    /// GetAgreements names GetAgreementKeysAsync, so it also drops the word Keys.
    /// </summary>
    public const string GetAgreements = "GetAgreements";
    public const string Purchase = "Purchase";
    public const string Renew = "Renew";
    public const string TransferIn = "TransferIn";
    public const string ChangeDomain = "ChangeDomain";
    public const string ChangeContacts = "ChangeContacts";
    public const string GetRecords = "GetRecords";
    public const string GetRecordSet = "GetRecordSet";
    public const string AddRecords = "AddRecords";
    public const string ReplaceRecords = "ReplaceRecords";
    public const string DeleteRecords = "DeleteRecords";
    /// <summary>
    /// ListDomains and GetSuggestions name the two calls used only by the credentials test.
    /// </summary>
    public const string ListDomains = "ListDomains";
    public const string GetSuggestions = "GetSuggestions";
}
