/*
 * Contract for any source that can report a start date as a string.
 */
namespace SipGsmServiceLib.Objects
{
    public interface IDateObtainer
    {
        string GetStartDate();
    }
}
