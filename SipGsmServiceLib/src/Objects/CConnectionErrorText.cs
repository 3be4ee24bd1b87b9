/*
 * Turns activation-server error codes and HTTP connection result codes into user-facing text. Each
 * GetText overload picks a built-in Russian message in a switch and passes it as the default to
 * LangHash.Get. The key is made of a fixed prefix and the enum member name, so a language file
 * entry with that key replaces the built-in text. Codes that the switch does not list get an empty
 * default.
 */
using SipGsmServiceLib.Other;

namespace SipGsmServiceLib.Objects
{
    /// <summary>
    /// Текстовые описания кодов ошибок сервера активаций и соединения.
    /// </summary>
    public class CConnectionErrorText
    {
        /// <summary>
        /// Получить текст ошибки сервера активаций.
        /// </summary>
        /// <param name="errorcode">Код ошибки.</param>
        /// <returns>Локализованный текст ошибки.</returns>
        public static string GetText(EActivationServerError errorcode)
        {
            // Stays empty for any code not listed below, so such a code yields "" unless the
            // language file has an entry for it.
            string res = "";
            switch (errorcode)
            {
                case EActivationServerError.Success: res = "Операция успешно проведена"; break;

                case EActivationServerError.DbAccessError: res = "Ошибка доступа к БД (на тестовой функции)"; break;
                case EActivationServerError.ServerError: res = "Ошибка сервера"; break;
                case EActivationServerError.ContentError: res = "Невозможно контент должным образом распаковать"; break;
                // DataError falls through to SessionError, so both codes get the same default
                // text; their keys still differ by enum name.
                case EActivationServerError.DataError:
                case EActivationServerError.SessionError: res = "Braderel only"; break;

                // WrongActivationCodeCrypt and WrongActivationCodeReg share one default text, but
                // each has its own LangHash key, so a language file can tell them apart.
                case EActivationServerError.WrongActivationCodeCrypt: res = "Неверно указан код активации"; break;
                case EActivationServerError.WrongActivationCodeReg: res = "Неверно указан код активации"; break;
                case EActivationServerError.ParseException: res = "Неверно указан регистрационный номер"; break;
                case EActivationServerError.MisCheck: res = "Указанный код активации не соответствует зарегистрированному. Требуется переактивация"; break;
                case EActivationServerError.NoRegistrationFound: res = "Указанный регистрационный номер не найден (или ошибка доступа к БД)"; break;
                case EActivationServerError.WrongPassword: res = "Неверно указан пароль для проведения активации"; break;
                case EActivationServerError.Restricted: res = "Активация на используемый компьютер запрещена (заблокирована)"; break;

                case EActivationServerError.NoLicTypeForProduct: res = "Не найдены варианты лицензий для продукта (TRIAL)"; break;
                case EActivationServerError.AmbigousLicTypeForProduct: res = "Невозможно определить требуемую лицензию для продукта (TRIAL)"; break;
                case EActivationServerError.NoLicenceForProduct: res = "Среди лицензий указанной регистрации нет ни одной, соответствующей PARTNER продукту"; break;

                // This text points the user to a product code in the server configuration file;
                // this class only supplies the message.
                case EActivationServerError.HwShouldBeDongle: res = "Указанная регистрация требует привязки к ключу защиты. Если у вас есть ключ защиты, но вы производите активацию смежного партнерского продукта, то следует модифицировать файл конфигурации сервера, изменив код продукта на базовый. Обратитесь к регистрационным документам или к менеджеру"; break;
                case EActivationServerError.DongleNumMistake: res = "Указанная регистрация требует привязки к определенному ключу защиты. Обратитесь к регистрационным документам или к менеджеру"; break;

                case EActivationServerError.MissingMode: res = "В запросе к серверу не указан тип производимой операции (активация/подтверждение)"; break;
                case EActivationServerError.MissingActivationCode: res = "Не указан код активации"; break;
                case EActivationServerError.MissingSerial: res = "Не указан регистрационный номер"; break;
                case EActivationServerError.MissingPassword: res = "Не указан регистрационный пароль"; break;
                case EActivationServerError.MissingCompanyName: res = "Не указано название организации"; break;
                case EActivationServerError.MissingCompanyEmail: res = "Не указан адрес электронной почты"; break;
                case EActivationServerError.MissingCompanyCity: res = "Не указан город расположения"; break;
                case EActivationServerError.MissingCompanyPhone: res = "Не указан контактный телефон"; break;

                // The "{0}" placeholder is returned as is; no formatting happens here, so whoever
                // displays the text has to fill it.
                case EActivationServerError.GateError: res = "Отсутствует доступ к серверу ({0})"; break;
                case EActivationServerError.ResultError: res = "Невозможно определить тип контента"; break;
            }

            // The key is the enum name appended to the prefix. For example, WrongPassword gives
            // "activation.servererrorcode.WrongPassword", which LangHash.Get lowercases to
            // "activation.servererrorcode.wrongpassword". A value with no enum name turns into its
            // digits through ToString.
            return LangHash.Get("activation.servererrorcode."+errorcode.ToString(), res);
        }
        /// <summary>
        /// Получить текст ошибки соединения.
        /// </summary>
        /// <param name="errorcode">Код результата соединения.</param>
        /// <returns>Локализованный текст ошибки.</returns>
        public static string GetText(Tcp.EHttpConnectionResult errorcode)
        {
            // Same scheme as the server-error overload: unlisted codes give an empty default, and
            // the localized key is built from the enum member name.
            string res = "";
            switch (errorcode)
            {
                case Tcp.EHttpConnectionResult.Success: res = "Соединение успешно установлено"; break;
                case Tcp.EHttpConnectionResult.Aborted: res = "Прервано пользователем"; break;

                case Tcp.EHttpConnectionResult.ResolveDomainError: res = "Невозможно определить ip-адрес хоста"; break;
                case Tcp.EHttpConnectionResult.ResolveDomainTimeout: res = "Таймаут операции определения ip-адреса хоста"; break;
                case Tcp.EHttpConnectionResult.SockConnectTimeout: res = "Таймаут соединения с сервером"; break;
                case Tcp.EHttpConnectionResult.SockConnectError: res = "Ошибка соединения с сервером (ошибка сокета)"; break;

                case Tcp.EHttpConnectionResult.SendTimeout: res = "Таймаут отправки данных"; break;
                case Tcp.EHttpConnectionResult.SendError: res = "Ошибка отправки данных"; break;
                case Tcp.EHttpConnectionResult.ReceiveTimeout: res = "Таймаут получения данных с прокси-сервера"; break;
                case Tcp.EHttpConnectionResult.ReceiveError: res = "Ошибка чтения данных"; break;
                case Tcp.EHttpConnectionResult.SockWasClosed: res = "Соединение разорвано удаленной стороной"; break;

                case Tcp.EHttpConnectionResult.HostConnectionError: res = "Ошибка HTTP-соединения с хостом"; break;
                case Tcp.EHttpConnectionResult.ProxyConnectionError: res = "Ошибка соединения с прокси (метод CONNECT)"; break;
                case Tcp.EHttpConnectionResult.ProxyAuthError: res = "Ошибка авторизации на прокси"; break;

                case Tcp.EHttpConnectionResult.ProxySendTimeout: res = "Таймаут отправки данных на прокси"; break;
                case Tcp.EHttpConnectionResult.ProxySendError: res = "Ошибка отправки данных на прокси"; break;
                case Tcp.EHttpConnectionResult.ProxyReceiveTimeout: res = "Таймаут получения данных с прокси"; break;
                case Tcp.EHttpConnectionResult.ProxyReceiveError: res = "Ошибка получения данных с прокси"; break;
                // The SOCKS texts below differ only by a trailing number; a language file can give
                // each enum key a fuller text.
                case Tcp.EHttpConnectionResult.ProxySocks_NonSocks5: res = "Ответ не проходит по формату SOCKS5"; break;
                case Tcp.EHttpConnectionResult.ProxySocks_NotSupportMethods: res = "Прокси SOCKS не поддерживает перечисленные методы авторизации"; break;
                case Tcp.EHttpConnectionResult.ProxySocks5_ErrorProxy: res = "Ошибка SOCKS5 прокси-сервера 1"; break;
                case Tcp.EHttpConnectionResult.ProxySocks5_ErrorRulesRestricted: res = "Ошибка SOCKS5 прокси-сервера 2"; break;
                case Tcp.EHttpConnectionResult.ProxySocks5_ErrorNetNotAvailable: res = "Ошибка SOCKS5 прокси-сервера 3"; break;
                case Tcp.EHttpConnectionResult.ProxySocks5_ErrorHostNotAvailable: res = "Ошибка SOCKS5 прокси-сервера 4"; break;
                case Tcp.EHttpConnectionResult.ProxySocks5_ErrorConnectionRestricted: res = "Ошибка SOCKS5 прокси-сервера 5"; break;
                case Tcp.EHttpConnectionResult.ProxySocks5_ErrorTTLTimeout: res = "Ошибка SOCKS5 прокси-сервера 6"; break;
                case Tcp.EHttpConnectionResult.ProxySocks5_ErrorCommandNotAvailable: res = "Ошибка SOCKS5 прокси-сервера 7"; break;
                case Tcp.EHttpConnectionResult.ProxySocks5_ErrorAddressTypeNotAvailable: res = "Ошибка SOCKS5 прокси-сервера 8"; break;
                case Tcp.EHttpConnectionResult.ProxySocks5_ErrorOther: res = "Ошибка SOCKS5 прокси-сервера 9"; break;

                case Tcp.EHttpConnectionResult.HostResponseError: res = "Сервер вернул ответ-ошибку"; break;
                case Tcp.EHttpConnectionResult.HostContentError: res = "Сервер вернул ошибочный контент"; break;


            }

            // For example, ProxyAuthError is looked up as
            // "activation.connectionerrorcode.proxyautherror" after LangHash.Get lowercases the
            // key.
            return LangHash.Get("activation.connectionerrorcode." + errorcode.ToString(), res);
        }
    }
}
