namespace melveTo
{
	/// <summary>
	/// Язык пользовательского интерфейса
	/// </summary>
	public class Lang
	{
		#region Основные надписи
		
		/// <summary>
		/// Надпись окна информации «О программе»
		/// </summary>
		public const string default_LocalCaption		= "Программный SIP-GSM шлюз";

		/// <summary>
		/// Надпись главного окна
		/// </summary>
		public const string default_MainCaption			= "Настройка Lanvaria SIP-GSM gateway";

		/// <summary>
		/// Надпись нажатия кнопки меню «Настройка»
		/// </summary>
		public const string default_MenuSetting			= "Настройка";

		/// <summary>
		/// Надпись нажатия кнопки меню «Маршрутизация»
		/// </summary>
		public const string default_MenuRouting			= "Маршрутизация";
		
		/// <summary>
		/// Надпись нажатия кнопки меню «Запись»
		/// </summary>
		public const string default_MenuRecording		= "Запись";

		/// <summary>
		/// Надпись нажатия кнопки меню «IVR»
		/// </summary>
		public const string default_MenuIVR				= "IVR";

		/// <summary>
		/// Надпись нажатия кнопки меню «Call-центр»
		/// </summary>
		public const string default_MenuCallCenter		= "Call-центр";

		/// <summary>
		/// Надпись нажатия кнопки меню «Статистика»
		/// </summary>
		public const string default_MenuStat			= "Статистика";

		/// <summary>
		/// Заголовок на экране «Настройка»
		/// </summary>
		public const string default_MenuSettingFull		= "Настройка установленных модемов";
		
		/// <summary>
		/// Заголовок на экране окончания beta-версии
		/// </summary>
		public const string default_MenuSettingFull2	= "Срок работы beta-версии закончен";

		/// <summary>
		/// Заголовок на экране «Маршрутизация»
		/// </summary>
		public const string default_MenuRoutingFull		= "Маршрутизация";

		/// <summary>
		/// Заголовок на экране «Запись»
		/// </summary>
		public const string default_MenuRecordingFull	= "Запись разговоров";

		/// <summary>
		/// Заголовок на экране «IVR»
		/// </summary>
		public const string default_MenuIVRFull			= "Меню IVR";

		/// <summary>
		/// Заголовок на экране «Call-центр»
		/// </summary>
		public const string default_MenuCallCenterFull	= "Call-центр";

		/// <summary>
		/// Заголовок на экране «Статистика»
		/// </summary>
		public const string default_MenuStatFull		= "Статистика";

		/// <summary>
		/// Надпись кнопки «Закрыть»
		/// </summary>
		public const string default_ButtonClose			= "Закрыть";

		/// <summary>
		/// Надпись кнопки «Сохранить»
		/// </summary>
		public const string default_ButtonSave			= "Сохранить";

		/// <summary>
		/// Надпись кнопки «Отмена»
		/// </summary>
		public const string default_ButtonCancel		= "Отмена";
		
		/// <summary>
		/// Надпись кнопки «Продолжить»
		/// </summary>
		public const string default_ButtonContinue		= "Продолжить";

		/// <summary>
		/// Надпись кнопки «Применить»
		/// </summary>
		public const string default_ButtonApply			= "Применить";

		/// <summary>
		/// Надпись кнопки «Обновить список модемов»
		/// </summary>
		public const string default_ButtonUpdateDevices		= "Обновить список модемов";

		/// <summary>
		/// Надпись опроса модемов
		/// </summary>
		public const string default_HTML_Confirm		= "Опросить список модемов?<br><font style=\"color:gray\">Работа GSM-модемов будет приостановлена</font>";

		/// <summary>
		/// Надпись «IVR»
		/// </summary>
		public const string default_HTML_IVR			= "Подключите Lanvaria SIP GSM Gateway к коммуникационной программной платформе Lanvaria и используйте возможности создания голосовых меню IVR.<br><br>Управление голосовыми сценариями автоматической обработки вызова производится в графическом редакторе. Cистема Lanvaria позволяет организовывать автоматическое обслуживание абонентов в многоуровневых голосовых сценариях, выдавать абоненту по запросу общую и персонифицированную информацию, создавать сервисы информационного самообслуживания.<br><br><font style=\"color:#888888\"><br>Москва, Компания-разработчик<br>+7 495 000 00 00 <br><a href=\"http://vendor.example\" title=\"Перейти на страницу производителя\" style=\"color:#0077aa\">www.vendor.example</a><br><a href=\"mailto:mail@vendor.example\" title=\"Написать письмо\" style=\"color:#888888\">mail@vendor.example</a></font>";

		/// <summary>
		/// Надпись «Запись»
		/// </summary>
		public const string default_HTML_Record			= "Используйте Lanvaria SIP GSM Gateway совместно с коммуникационной программной платформой Lanvaria и получайте возможность записи разговоров.<br><br>Система Lanvaria позволяет вести сквозную или избирательную запись телефонных разговоров. Все разговоры могут быть прослушаны во встроенном проигрывателе, экспортированы в виде звуковых файлов на сторонний носитель или отправлены по электронной почте на указанный адрес.<br><br><font style=\"color:#888888\"><br>Москва, Компания-разработчик<br>+7 495 000 00 00 <br><a href=\"http://vendor.example\" title=\"Перейти на страницу производителя\" style=\"color:#0077aa\">www.vendor.example</a><br><a href=\"mailto:mail@vendor.example\" title=\"Написать письмо\" style=\"color:#888888\">mail@vendor.example</a></font>";

		/// <summary>
		/// Надпись «Маршрутизация»
		/// </summary>
		public const string default_HTML_Routing		= "Используйте Lanvaria SIP GSM Gateway совместно с коммуникационной программной платформой Lanvaria и получайте неограниченные возможности интеллектуальной маршрутизации вызовов.<br><br>Алгоритмы маршрутизации входящих и исходящих телефонных вызовов разрабатываются в windows приложении в удобном графическом редакторе. При этом доступно множество параметров, определяющих маршрут звонка: дата и время, состояние абонентов и телефонных линий, информация из баз данных и web источников, информация введенная абонентом в режиме DTMF, время ожидания в очереди и др. Используя коммуникационную программную платформу Lanvaria, вы получаете все возможности современной и интеллектуальной программной телефонной станции. <br><br><font style=\"color:#888888\"><br>Москва, Компания-разработчик<br>+7 495 000 00 00 <br><a href=\"http://vendor.example\" title=\"Перейти на страницу производителя\" style=\"color:#0077aa\">www.vendor.example</a><br><a href=\"mailto:mail@vendor.example\" title=\"Написать письмо\" style=\"color:#888888\">mail@vendor.example</a></font>";

		/// <summary>
		/// Надпись «Статистика»
		/// </summary>
		public const string default_HTML_Stat			= "Получайте статистическую информацию о количестве и продолжительности соединений Lanvaria SIP GSM Gateway используя коммуникационную программную платформу Lanvaria <br><br>Конструктор отчетных документов, система настраиваемых контрольных событий и уведомлений, хронологические и оперативные отчеты. Получайте всю необходимую информацию о телефонном обслуживании клиентов в вашей компании, пропущенных вызовах, потерянных звонках и очередях через специальные инструменты коммуникационной платформы Lanvaria.<br><br><font style=\"color:#888888\"><br>Москва, Компания-разработчик<br>+7 495 000 00 00 <br><a href=\"http://vendor.example\" title=\"Перейти на страницу производителя\" style=\"color:#0077aa\">www.vendor.example</a><br><a href=\"mailto:mail@vendor.example\" title=\"Написать письмо\" style=\"color:#888888\">mail@vendor.example</a></font>";
		
		/// <summary>
		/// Содержание экрана окончания beta-версии
		/// </summary>
        public const string default_HTML_Trial = "Спасибо за тестирование Lanvaria SIP-GSM gateway.<br>Срок работы beta-версии закончен. За это время мы постарались усовершенствовать наш продукт и повысили качество и стабильность его работы.<br><br>Обратитесь на сайт продукта (<a href=\"http://www.gateway-product.example\" title=\"Перейти на страницу производителя\" style=\"color:#0077aa\">http://www.gateway-product.example</a>) для получения дополнительной информации о способах дальнейшего использования. Мы будем рады получить ваши отзывы, предложения и замечания по работе программы, которые вы можете написать в разделе «Поддержка» на сайте продукта.";

		/// <summary>
		/// Надпись «Call-центр»
		/// </summary>
		public const string default_HTML_CallCenter		= "Для операторской обработки входящих и исходящих телефонных вызовов, используйте Lanvaria SIP GSM Gateway совместно с коммуникационной программной платформой Lanvaria<br><br>Создайте в вашей компании полнофункциональный операторский call-центр. Автоматизируйте работу операторов, поднимите производительность и качество обслуживания клиентов, ведите массовые исходящие кампании по привлечению новых клиентов, снижайте затраты на обслуживание телефонных контактов используя коммуникационную платформу Lanvaria.<br><br><font style=\"color:#888888\"><br>Москва, Компания-разработчик<br>+7 495 000 00 00 <br><a href=\"http://vendor.example\" title=\"Перейти на страницу производителя\" style=\"color:#0077aa\">www.vendor.example</a><br><a href=\"mailto:mail@vendor.example\" title=\"Написать письмо\" style=\"color:#888888\">mail@vendor.example</a></font>";

		/// <summary>
		/// Надпись всплывающего окна предупреждения
		/// </summary>
		public const string default_Confirm_Caption		= "Предупреждение";

		/// <summary>
		/// Сообщение при запуске, если служба шлюза не отвечает
		/// </summary>
		public const string default_ServiceNotRunning	= "Служба SIP-GSM шлюза не отвечает. Запустите службу и повторите попытку.";
		#endregion

		#region Вкладка «Модемы»

		/// <summary>
		/// Подпись правой кнопки в списке доступного оборудования
		/// </summary>
		public const string default_DevList_BtnSet			= "Настроить >";

        /// <summary>
        /// Подпись правой кнопки в списке доступного оборудования
        /// </summary>
        public const string default_DevList_BtnSetDisabled  = "Заблокировано"; 

		/// <summary>
		/// Статус SIP-аккаунта
		/// </summary>
		public const string default_DevList_SIPError1		= "учетная запись SIP не настроена";

		/// <summary>
		/// Статус SIP-аккаунта
		/// </summary>
		public const string default_DevList_SIPError2		= "соединение установлено";

		/// <summary>
		/// Сообщение об ошибке, в случае, если в системе нет модемов
		/// </summary>
		public const string default_DevList_ModemErrorMain	= "GSM-модемы в системе не обнаружены, возможные причины:";

		/// <summary>
		/// Сообщение об ошибке, в случае, если в системе нет модемов
		/// </summary>
		public const string default_DevList_ModemError1		= "— Модемы не подключены к системе";

		/// <summary>
		/// Сообщение об ошибке, в случае, если в системе нет модемов
		/// </summary>
		public const string default_DevList_ModemError2		= "— Драйверы модемов не установлены или установленны некорректно";

		/// <summary>
		/// Сообщение об ошибке, в случае, если в системе нет модемов
		/// </summary>
		public const string default_DevList_ModemError3		= "— Вы подключили модемы, не поддерживаемые программой";
		
		/// <summary>
		/// Красный уровень сигнала
		/// </summary>
		public const string default_DevList_RedText			= "Модем не отвечает";
		
		/// <summary>
		/// Желтый уровень сигнала
		/// </summary>
		public const string default_DevList_YellowText		= "Модем еще не запущен";
		
		/// <summary>
		/// Зеленый уровень сигнала
		/// </summary>
		public const string default_DevList_GreenText		= "Модем запущен и работает";
		
		/// <summary>
		/// Серый уровень сигнала
		/// </summary>
		public const string default_DevList_GrayText		= "Модем не подключен";

		/// <summary>
		/// Подпись списка устройств для копирования параметров
		/// </summary>
		public const string default_DevSet_CopySettings		= "Скопировать настройки модема:";
		#endregion

		#region Настройки модема

		/// <summary>
		/// Тип регистрации
		/// </summary>
		public const string default_DevSet_Reg				= "С регистрацией на сервере";

		/// <summary>
		/// Тип регистрации
		/// </summary>
		public const string default_DevSet_NoReg			= "Без регистрации";

		/// <summary>
		/// Единица измерения скорости
		/// </summary>
		public const string default_DevSet_Mes				= "кбит/сек";

		/// <summary>
		/// Вариант CallerID
		/// </summary>
		public const string default_DevSet_CidSrcSim		= "Передавать номер SIM-карты";

		/// <summary>
		/// Вариант CallerID
		/// </summary>
		public const string default_DevSet_CidSrcCid		= "Передавать номер абонента";

		/// <summary>
		/// Вариант CallerID
		/// </summary>
		public const string default_DevSet_CidDstDisplay	= "Передавать в поле \"DisplayName\"";

		/// <summary>
		/// Вариант CallerID
		/// </summary>
		public const string default_DevSet_CidDstFrom		= "Передавать в поле \"From\"";

		#region DevSet_Mode
		/// <summary>
		/// Режим работы устройства
		/// </summary>
		public const string default_DevSet_Mode_Title		= "Режим работы устройства";

		/// <summary>
		/// Режим работы устройства
		/// </summary>
		public const string default_DevSet_Mode_Radio1		= "Использовать в качестве «маршрутизатора»";

		/// <summary>
		/// Режим работы устройства
		/// </summary>
		public const string default_DevSet_Mode_Radio2		= "Использовать в качестве «шлюза»";

		/// <summary>
		/// Режим работы устройства
		/// </summary>
		public const string default_DevSet_Mode_Label1		= "При входящем звонке на GSM-номер, модем будет дожидаться набора дополнительного номера и осуществлять дозвон до него через SIP-провайдера.";

		/// <summary>
		/// Режим работы устройства
		/// </summary>
		public const string default_DevSet_Mode_Label2		= "При входящем звонке на GSM-номер, модем будет автоматически пробрасывать звонок на «номер по умолчанию» в сеть SIP-провайдера.";

		#endregion

		#region DevSet_SIP
		
		/// <summary>
		/// Настройка учетной записи SIP
		/// </summary>
		public const string default_DevSet_SIP_Title		= "Настройка учетной записи SIP";

		/// <summary>
		/// Настройка учетной записи SIP
		/// </summary>
		public const string default_DevSet_SIP_Label1		= "Домен SIP:";

		/// <summary>
		/// Настройка учетной записи SIP
		/// </summary>
		public const string default_DevSet_SIP_Label2		= "IP-адрес или доменное имя SIP-сервера";

		/// <summary>
		/// Настройка учетной записи SIP
		/// </summary>
		public const string default_DevSet_SIP_Label3		= "Порт:";

		/// <summary>
		/// Настройка учетной записи SIP
		/// </summary>
		public const string default_DevSet_SIP_Label4		= "Номер телефона:";

		/// <summary>
		/// Настройка учетной записи SIP
		/// </summary>
		public const string default_DevSet_SIP_Label5		= "(User Name)";

		/// <summary>
		/// Настройка учетной записи SIP
		/// </summary>
		public const string default_DevSet_SIP_Label6		= "Тип регистрации:";

		/// <summary>
		/// Настройка учетной записи SIP
		/// </summary>
		public const string default_DevSet_SIP_Label7		= "Логин:";

		/// <summary>
		/// Настройка учетной записи SIP
		/// </summary>
		public const string default_DevSet_SIP_Label8		= "(Authorization User Name)";

		/// <summary>
		/// Настройка учетной записи SIP
		/// </summary>
		public const string default_DevSet_SIP_Label9		= "Пароль:";

		/// <summary>
		/// Настройка учетной записи SIP
		/// </summary>
		public const string default_DevSet_SIP_Label10		= "логин и пароль предоставляются SIP-провайдером";

		/// <summary>
		/// Настройка учетной записи SIP
		/// </summary>
		public const string default_DevSet_SIP_Label11		= "Локальный порт:";

		/// <summary>
		/// Настройка учетной записи SIP
		/// </summary>
		public const string default_DevSet_SIP_Label12		= "Outbound-proxy:";

		/// <summary>
		/// Настройка учетной записи SIP
		/// </summary>
		public const string default_DevSet_SIP_Label13		= "Совпадает с адресом SIP-сервера";

		/// <summary>
		/// Настройка учетной записи SIP
		/// </summary>
		public const string default_DevSet_SIP_Label14		= "Порт:";

		/// <summary>
		/// Настройка учетной записи SIP
		/// </summary>
		public const string default_DevSet_SIP_Label15		= "CallerID:";

		/// <summary>
		/// Настройка учетной записи SIP
		/// </summary>
		public const string default_DevSet_SIP_Label16		= "(отображаемое имя)";

		/// <summary>
		/// Настройка учетной записи SIP
		/// </summary>
		public const string default_DevSet_SIP_Label17		= "Передавать номер телефона внешнего абонента в качестве CallerID";
		
		/// <summary>
		/// Настройка учетной записи SIP
		/// </summary>
		public const string default_DevSet_SIP_Label18		= "Подставлять номер SIM-карты в качестве CallerID";
		
		/// <summary>
		/// Настройка учетной записи SIP
		/// </summary>
		public const string default_DevSet_SIP_Label19		= "SIP-номер по умолчанию:";

		/// <summary>
		/// Настройка учетной записи SIP
		/// </summary>
		public const string default_DevSet_SIP_Label20		= "SIP-номер, на который происходит автоматический дозвон при соединениии в режиме «шлюза» или при не введенном добавочном номере в режиме «маршрутизатора» при звонке GSM — SIP";

		/// <summary>
		/// Настройка учетной записи SIP
		/// </summary>
		public const string default_DevSet_SIP_Label21		= "GSM-номер по умолчанию:";

		/// <summary>
		/// Настройка учетной записи SIP
		/// </summary>
		public const string default_DevSet_SIP_Label22		= "GSM-номер, на который происходит автоматический дозвон при соединениии в режиме «шлюза» или при не введенном добавочном номере в режиме «маршрутизатора» при звонке SIP — GSM";

		#endregion

		#region DevSet_Code
		/// <summary>
		/// Голосовые кодеки
		/// </summary>
		public const string default_DevSet_Codecs_Title		= "Голосовые кодеки";

		/// <summary>
		/// Голосовые кодеки
		/// </summary>
		public const string default_DevSet_Codecs_Label1	= "Приоритет 1:";

		/// <summary>
		/// Голосовые кодеки
		/// </summary>
		public const string default_DevSet_Codecs_Label2	= "Приоритет 2:";

		/// <summary>
		/// Голосовые кодеки
		/// </summary>
		public const string default_DevSet_Codecs_Label3	= "Приоритет 3:";

		/// <summary>
		/// Голосовые кодеки
		/// </summary>
		public const string default_DevSet_Codecs_Label4	= "Приоритет 4:";
		#endregion

		#region DevSet_Other
		/// <summary>
		/// Дополнительные параметры
		/// </summary>
		public const string default_DevSet_Other_Title		= "Дополнительные настройки";

		/// <summary>
		/// Дополнительные параметры
		/// </summary>
		public const string default_DevSet_Other_Label1		= "Тип передачи DTMF:";

		/// <summary>
		/// Дополнительные параметры
		/// </summary>
		public const string default_DevSet_Other_Label2		= "способ передачи DTMF сигналов в SIP";

		/// <summary>
		/// Дополнительные параметры
		/// </summary>
		public const string default_DevSet_Other_Label3		= "Период перерегистрации:";

		/// <summary>
		/// Дополнительные параметры
		/// </summary>
		public const string default_DevSet_Other_Label4		= "секунд";

		/// <summary>
		/// Дополнительные параметры
		/// </summary>
		public const string default_DevSet_Other_Label5		= "Посылать пакеты keep alive:";

		/// <summary>
		/// Дополнительные параметры
		/// </summary>
		public const string default_DevSet_Other_Label6		= "с интервалом";

		/// <summary>
		/// Дополнительные параметры
		/// </summary>
		public const string default_DevSet_Other_Label7		= "секунд";
		
		/// <summary>
		/// Дополнительные параметры
		/// </summary>
		public const string default_DevSet_Other_Commut		= "Коммутировать сразу:";
		
		/// <summary>
		/// Дополнительные параметры
		/// </summary>
		public const string default_DevSet_Other_Commut2	= "коммутировать не дожидаясь ответа абонента при звонке SIP-GSM";

		#endregion

		#endregion

		#region Ошибки
		
		/// <summary>
		/// Ошибка в модеме
		/// </summary>
		public const string default_ModemError_UnknownNumber	= "номер неизвестен";

		/// <summary>
		/// Ошибка в модеме
		/// </summary>
		public const string default_ModemError_NoResponse		= "модем не отвечает";

		/// <summary>
		/// Ошибка в модеме
		/// </summary>
		public const string default_ModemError_SimInvalidOrPin  = "SIM не доступна или защищена PIN";

		/// <summary>
		/// Ошибка в модеме
		/// </summary>
		public const string default_ModemError_SimNotExistent	= "SIM отсутствует";

		/// <summary>
		/// Ошибка в SIP аккаунте
		/// </summary>
		public const string default_SipError_SipRegistered		= "Соединение установлено";

		/// <summary>
		/// Ошибка в SIP аккаунте
		/// </summary>
		public const string default_SipError_SipUnregistered	= "Не зарегистрирован";

		/// <summary>
		/// Ошибка в SIP аккаунте
		/// </summary>
		public const string default_SipError_SipNoNeedReg		= "Без регистрации";

		#endregion

		#region Текущие надписи

		// Основные надписи
		public static string LocalCaption			= default_LocalCaption;
		/// <summary>
		/// Each current value starts equal to its default constant and can be reassigned at run
		/// time to change the interface text. The default stays available for resetting. Constants
		/// are copied into the calling code when it is compiled, so callers that should see runtime
		/// changes must read these static fields, not the default_ constants.
		/// </summary>
		public static string MainCaption			= default_MainCaption;
		public static string MenuSetting			= default_MenuSetting;
		public static string MenuRouting			= default_MenuRouting;
		public static string MenuRecording			= default_MenuRecording;
		public static string MenuIVR				= default_MenuIVR;
		public static string MenuCallCenter			= default_MenuCallCenter;
		public static string MenuStat				= default_MenuStat;
		public static string MenuSettingFull		= default_MenuSettingFull;
		public static string MenuSettingFull2		= default_MenuSettingFull2;
		public static string MenuRoutingFull		= default_MenuRoutingFull;
		public static string MenuRecordingFull		= default_MenuRecordingFull;
		public static string MenuIVRFull			= default_MenuIVRFull;
		public static string MenuCallCenterFull		= default_MenuCallCenterFull;
		public static string MenuStatFull			= default_MenuStatFull;
		public static string ButtonClose			= default_ButtonClose;
		public static string ButtonSave				= default_ButtonSave;
		public static string ButtonCancel			= default_ButtonCancel;
		public static string ButtonContinue			= default_ButtonContinue;
		public static string ButtonApply			= default_ButtonApply;
		public static string ButtonUpdateDevices	= default_ButtonUpdateDevices;
		/// <summary>
		/// This text contains HTML tags such as &lt;br&gt; and &lt;font&gt;, so it has to be shown
		/// by a control that renders HTML. A plain label would show the tags as literal text. A
		/// replacement value must keep valid markup.
		/// </summary>
		public static string HTML_Confirm			= default_HTML_Confirm;
		/// <summary>
		/// The promotional pages keep their links inside the string. A replacement should keep the
		/// anchor markup so the links still work wherever the text is rendered.
		/// </summary>
		public static string HTML_IVR				= default_HTML_IVR;
		public static string HTML_Record			= default_HTML_Record;
		public static string HTML_Routing			= default_HTML_Routing;
		public static string HTML_Stat				= default_HTML_Stat;
		/// <summary>
		/// Unlike the other HTML pages, this text has no contact footer. It goes with
		/// MenuSettingFull2, the caption of the same screen.
		/// </summary>
		public static string HTML_Trial				= default_HTML_Trial;
		public static string HTML_CallCenter		= default_HTML_CallCenter;
		/// <summary>
		/// This is the caption of the warning popup. HTML_Confirm is its body.
		/// </summary>
		public static string Confirm_Caption		= default_Confirm_Caption;
		public static string ServiceNotRunning		= default_ServiceNotRunning;

		// Вкладка «Модемы»
		public static string DevList_BtnSet			= default_DevList_BtnSet;
		/// <summary>
		/// This text is the alternative to DevList_BtnSet on the same button in the device list.
		/// Both should fit the same button width.
		/// </summary>
		public static string DevList_BtnSetDisabled	= default_DevList_BtnSetDisabled;
		/// <summary>
		/// These two SIP status texts start with a lowercase letter. SipError_SipRegistered says
		/// the same thing with a capital letter, so the two sets are separate values and changing
		/// one does not change the other.
		/// </summary>
		public static string DevList_SIPError1		= default_DevList_SIPError1;
		public static string DevList_SIPError2		= default_DevList_SIPError2;
		/// <summary>
		/// This is the heading line of the no-modems message. The three ModemError lines below are
		/// meant to be listed under it, and each starts with a dash.
		/// </summary>
		public static string DevList_ModemErrorMain	= default_DevList_ModemErrorMain;
		public static string DevList_ModemError1	= default_DevList_ModemError1;
		public static string DevList_ModemError2	= default_DevList_ModemError2;
		public static string DevList_ModemError3	= default_DevList_ModemError3;
		/// <summary>
		/// The four colour texts (red, yellow, green and gray) each describe one modem state.
		/// Changing one does not affect the others.
		/// </summary>
		public static string DevList_RedText		= default_DevList_RedText;
		public static string DevList_YellowText		= default_DevList_YellowText;
		public static string DevList_GreenText		= default_DevList_GreenText;
		public static string DevList_GrayText		= default_DevList_GrayText;
		/// <summary>
		/// This text is used as a label, so it ends with a colon like the other label texts.
		/// </summary>
		public static string DevSet_CopySettings	= default_DevSet_CopySettings;

		// Настройки модема
		public static string DevSet_Reg				= default_DevSet_Reg;
		/// <summary>
		/// DevSet_Reg and DevSet_NoReg are the two registration-type choices. SipError_SipNoNeedReg
		/// uses the same wording but is a separate value.
		/// </summary>
		public static string DevSet_NoReg			= default_DevSet_NoReg;
		/// <summary>
		/// This is only the unit text shown next to a speed value. Changing it does not change the
		/// number shown.
		/// </summary>
		public static string DevSet_Mes				= default_DevSet_Mes;
		public static string DevSet_CidSrcSim		= default_DevSet_CidSrcSim;
		public static string DevSet_CidSrcCid		= default_DevSet_CidSrcCid;
		public static string DevSet_CidDstDisplay	= default_DevSet_CidDstDisplay;
		public static string DevSet_CidDstFrom		= default_DevSet_CidDstFrom;

		/// <summary>
		/// This group holds the title, the two radio captions and one description per radio. Label1
		/// goes with Radio1 and Label2 with Radio2.
		/// </summary>
		public static string DevSet_Mode_Title		= default_DevSet_Mode_Title;
		public static string DevSet_Mode_Radio1		= default_DevSet_Mode_Radio1;
		public static string DevSet_Mode_Radio2		= default_DevSet_Mode_Radio2;
		public static string DevSet_Mode_Label1		= default_DevSet_Mode_Label1;
		public static string DevSet_Mode_Label2		= default_DevSet_Mode_Label2;

		/// <summary>
		/// In the SIP group the numbered labels come in pairs: a field caption ending with a colon,
		/// followed by an explanatory note. For example, Label1 and Label2 are the domain caption
		/// and its hint.
		/// </summary>
		public static string DevSet_SIP_Title		= default_DevSet_SIP_Title;
		public static string DevSet_SIP_Label1		= default_DevSet_SIP_Label1;
		public static string DevSet_SIP_Label2		= default_DevSet_SIP_Label2;
		public static string DevSet_SIP_Label3		= default_DevSet_SIP_Label3;
		public static string DevSet_SIP_Label4		= default_DevSet_SIP_Label4;
		public static string DevSet_SIP_Label5		= default_DevSet_SIP_Label5;
		public static string DevSet_SIP_Label6		= default_DevSet_SIP_Label6;
		public static string DevSet_SIP_Label7		= default_DevSet_SIP_Label7;
		/// <summary>
		/// Label7 and Label9 are the login and password captions. Label10 is the shared note saying
		/// both come from the SIP provider.
		/// </summary>
		public static string DevSet_SIP_Label8		= default_DevSet_SIP_Label8;
		public static string DevSet_SIP_Label9		= default_DevSet_SIP_Label9;
		public static string DevSet_SIP_Label10		= default_DevSet_SIP_Label10;
		public static string DevSet_SIP_Label11		= default_DevSet_SIP_Label11;
		public static string DevSet_SIP_Label12		= default_DevSet_SIP_Label12;
		public static string DevSet_SIP_Label13		= default_DevSet_SIP_Label13;
		/// <summary>
		/// Label14 has the same text as Label3 but is a separate value, so each port caption can be
		/// changed on its own.
		/// </summary>
		public static string DevSet_SIP_Label14		= default_DevSet_SIP_Label14;
		public static string DevSet_SIP_Label15		= default_DevSet_SIP_Label15;
		public static string DevSet_SIP_Label16		= default_DevSet_SIP_Label16;
		public static string DevSet_SIP_Label17		= default_DevSet_SIP_Label17;
		public static string DevSet_SIP_Label18		= default_DevSet_SIP_Label18;
		public static string DevSet_SIP_Label19		= default_DevSet_SIP_Label19;
		/// <summary>
		/// Label20 and Label22 describe when the default SIP number and the default GSM number are
		/// dialled, in the two modes defined by DevSet_Mode. Label19 and Label21 are their
		/// captions.
		/// </summary>
		public static string DevSet_SIP_Label20		= default_DevSet_SIP_Label20;
		public static string DevSet_SIP_Label21		= default_DevSet_SIP_Label21;
		public static string DevSet_SIP_Label22		= default_DevSet_SIP_Label22;

		/// <summary>
		/// The four priority labels are numbered 1 to 4, one label per codec priority.
		/// </summary>
		public static string DevSet_Codecs_Title	= default_DevSet_Codecs_Title;
		public static string DevSet_Codecs_Label1	= default_DevSet_Codecs_Label1;
		public static string DevSet_Codecs_Label2	= default_DevSet_Codecs_Label2;
		public static string DevSet_Codecs_Label3	= default_DevSet_Codecs_Label3;
		public static string DevSet_Codecs_Label4	= default_DevSet_Codecs_Label4;

		/// <summary>
		/// Label4 and Label7 both read "seconds" but stay separate, so the unit for the
		/// re-registration period and the unit for the keep-alive interval can differ.
		/// </summary>
		public static string DevSet_Other_Title		= default_DevSet_Other_Title;
		public static string DevSet_Other_Label1	= default_DevSet_Other_Label1;
		public static string DevSet_Other_Label2	= default_DevSet_Other_Label2;
		public static string DevSet_Other_Label3	= default_DevSet_Other_Label3;
		public static string DevSet_Other_Label4	= default_DevSet_Other_Label4;
		public static string DevSet_Other_Label5	= default_DevSet_Other_Label5;
		public static string DevSet_Other_Label6	= default_DevSet_Other_Label6;
		public static string DevSet_Other_Label7	= default_DevSet_Other_Label7;
		/// <summary>
		/// Commut is the caption and Commut2 explains it: the SIP-to-GSM call is connected without
		/// waiting for the subscriber to answer.
		/// </summary>
		public static string DevSet_Other_Commut	= default_DevSet_Other_Commut;
		public static string DevSet_Other_Commut2	= default_DevSet_Other_Commut2;

		// Ошибки
		public static string ModemError_UnknownNumber	= default_ModemError_UnknownNumber;
		/// <summary>
		/// ModemError_NoResponse is separate from DevList_RedText, even though both describe a
		/// modem that does not respond. Each one must be changed on its own.
		/// </summary>
		public static string ModemError_NoResponse		= default_ModemError_NoResponse;
		public static string ModemError_SimInvalidOrPin	= default_ModemError_SimInvalidOrPin;
		public static string ModemError_SimNotExistent	= default_ModemError_SimNotExistent;
		/// <summary>
		/// Despite the SipError prefix, these three values include the successful state "connection
		/// established" as well as the two other states.
		/// </summary>
		public static string SipError_SipRegistered		= default_SipError_SipRegistered;
		public static string SipError_SipUnregistered	= default_SipError_SipUnregistered;
		/// <summary>
		/// Nothing in this class guards these fields. Any code can overwrite them at any time, and
		/// the new text only appears where the interface reads the field again.
		/// </summary>
		public static string SipError_SipNoNeedReg		= default_SipError_SipNoNeedReg;

		#endregion
	}
}
