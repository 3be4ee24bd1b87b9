/*
 * Numeric codes for activation-server results and for the hardware sources an activation is based
 * on. The numbers are explicit, so they must stay unchanged wherever they are exchanged or stored.
 */
using SipGsmServiceLib.Other;

namespace SipGsmServiceLib.Objects
{
    /// <summary>
    /// Codes are grouped by range: 0 is success, 11–38 are server errors, 51–58 are client-side
    /// missing fields, and 61–62 are gate errors. No member has the value 26, so casting 26 yields
    /// an unnamed value.
    /// </summary>
    public enum EActivationServerError
    {
        Success = 0,

        // Server errors
        DbAccessError = 11,
        ServerError = 12,
        ContentError = 13,
        DataError = 14,
        SessionError = 15,
        WrongActivationCodeCrypt = 21,
        WrongActivationCodeReg = 22,
        ParseException = 23,
        MisCheck = 24,
        NoRegistrationFound = 25,

        WrongPassword = 27,
        Restricted = 28,
        NoLicTypeForProduct = 29,
        AmbigousLicTypeForProduct = 30,       
        NoLicenceForProduct = 31,
        HwShouldBeDongle = 32,
        DongleNumMistake = 33,

        // Client errors
        MissingMode = 51,
        MissingActivationCode = 52,
        MissingSerial = 53,
        MissingPassword = 54,
        MissingCompanyName = 55,
        MissingCompanyEmail = 56,
        MissingCompanyCity = 57,
        MissingCompanyPhone = 58,

        // Gate Errors
        GateError = 61,
        ResultError = 62
    }

    /// <summary>
    /// The machine components take 1–6, while dongle stands apart at 11.
    /// </summary>
    public enum EHWActivationBase
    {
        hdd = 1,
        proc = 2,
        mb = 3,
        bios = 4,
        mac = 5,
        os = 6,
        dongle = 11
    }
}
