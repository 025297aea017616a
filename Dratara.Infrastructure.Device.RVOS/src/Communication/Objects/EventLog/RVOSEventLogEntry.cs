using System;
using System.IO;

namespace Dratara.Infrastructure.Device.RVOS.Communication.Objects.EventLog
{
    /// <summary>
    /// Reprezentuje záznam v Event Logu zariadenia. Každý záznam o hláseniach
    /// udalostí alebo o chybách v zariadení je v rámci pamäte RAM zariadenia uchovávaný ako záznam Event Logu.
    /// </summary>
    public class RVOSEventLogEntry
    {
        /// <summary>
        /// Dátum a čas vzniku udalosti
        /// </summary>
        private DateTime _timestamp;

        /// <summary>
        /// Identifikácia prístupových miest, ku ktorým sa daná udalosť/chyba v systéme vzťahuje.
        /// </summary>
        private int _accessDoor;

        /// <summary>
        /// Typ udalosti
        /// </summary>
        private RVOSEventLogEventId _eventId;

        /// <summary>
        /// Systémová udalosť
        /// </summary>
        private RVOSEventLogSystemEvent _sytemEvent;

        /// <summary>
        /// Vnútorná chyba
        /// </summary>
        private RVOSEventLogInternalError _internalError;

        /// <summary>
        /// Vstup zamietnutý
        /// </summary>
        private RVOSEventLogAccessDenied _accessDenied;

        /// <summary>
        /// Vstup povolený
        /// </summary>
        private RVOSEventLogAccessGranted _accessGranted;

        /// <summary>
        /// Identifikácia zdroja vyvolania udalosti/chyby.
        /// </summary>
        private RVOSEventLogEventSource _eventSource;

        /// <summary>
        /// Identifikácia typu zdroja vyvolania udalosti/chyby.
        /// </summary>
        private RVOSEventLogEventSourceType _sourceType;

        /// <summary>
        /// Identifikácia karty podieľajúca sa na vzniku udalosti ( alebo chyby), u udalostí týkajúca
        /// sa vstupu osoby, poprípade hodnota 0 ak udalosť netýka vstupu osoby
        /// </summary>
        private uint _credentialId;

        /// <summary>
        /// Indexový odkaz v rámci hardvéru na zdrojové miesto vyvolania udalosti/chyby
        /// Ak je udalosť spôsobená na vonkajších rozhraniach ( terminály, tlačidlá, n-násobné tlačidlá, senzory)
        /// - súčet hodnoty a čísla prístupového miesta * 16 ., inak je to hodnota 0
        /// </summary>
        private int _sourceIndex;

        /// <summary>
        /// Dátum a čas vzniku udalosti
        /// </summary>
        public DateTime Timestamp => _timestamp;

        /// <summary>
        /// Identifikácia prístupových miest, je uvedený vždy, aj v prípade globálnych alarmov,
        /// ku ktorým sa daná udalosť/chyba v systéme vzťahuje.
        /// Číslovanie zariadenia začína od 0.
        /// </summary>
        public int AccessDoor => _accessDoor;

        /// <summary>
        /// Typ udalosti
        /// </summary>
        public RVOSEventLogEventId EventId => _eventId;

        /// <summary>
        /// Systémová udalosť
        /// </summary>
        public RVOSEventLogSystemEvent EventInfo => _sytemEvent;

        /// <summary>
        /// Vnútorná chyba
        /// </summary>
        public RVOSEventLogInternalError InternalError => _internalError;

        /// <summary>
        /// Vstup zamietnutý
        /// </summary>
        public RVOSEventLogAccessDenied AccessDenied => _accessDenied;

        /// <summary>
        /// Vstup povolený
        /// </summary>
        public RVOSEventLogAccessGranted AccessGranted => _accessGranted;

        /// <summary>
        /// Identifikácia zdroja vyvolania udalosti/chyby.
        /// </summary>
        public RVOSEventLogEventSource EventSource => _eventSource;

        /// <summary>
        /// Identifikácia typu zdroja vyvolania udalosti/chyby.
        /// </summary>
        public RVOSEventLogEventSourceType SourceType => _sourceType;

        /// <summary>
        /// Identifikácia karty podieľajúca sa na vzniku udalosti ( alebo chyby), u udalostí týkajúca
        /// sa vstupu osoby, poprípade hodnota 0 ak udalosť netýka vstupu osoby
        /// </summary>
        public uint CredentialId => _credentialId;

        /// <summary>
        /// Indexový odkaz v rámci hardvéru na zdrojové miesto vyvolania udalosti/chyby
        /// Ak je udalosť spôsobená na vonkajších rozhraniach ( terminály, tlačidlá, n-násobné tlačidlá, senzory)
        /// - súčet hodnoty a čísla prístupového miesta * 16 ., inak je to hodnota 0
        /// </summary>
        public int SourceIndex => _sourceIndex;

        /// <summary>
        /// Parses one fixed 16-byte event-log record, read little-endian by BinaryReader: a 4-byte
        /// timestamp, a 2-byte door, six single bytes (event id, event info, rfu, source, source
        /// data, crc) and a 4-byte credential id. A shorter array throws EndOfStreamException.
        /// Bytes past the 16th are ignored.
        /// </summary>
        private void Deserialize(byte[] bytes)
        {
            using (var memoryStream = new MemoryStream(bytes))
            {
                using (BinaryReader binaryReader = new BinaryReader(memoryStream))
                {
                    var timestampSeconds = binaryReader.ReadUInt32();
                    var accessDoor = binaryReader.ReadUInt16();
                    var eventId = binaryReader.ReadByte();
                    var eventInfo = binaryReader.ReadByte();
                    // The rfu and crc bytes are read only to keep the reader aligned with the
                    // credential id that follows; their values are not kept.
                    var rfu = binaryReader.ReadByte();
                    var eventSource = binaryReader.ReadByte();
                    var sourceData = binaryReader.ReadByte();
                    var crc = binaryReader.ReadByte();
                    var credentialId = binaryReader.ReadUInt32();

                    // The timestamp is seconds since the Unix epoch. DateTimeOffset.DateTime
                    // returns the UTC clock value with Kind Unspecified, so callers must not treat
                    // it as local time.
                    _timestamp = DateTimeOffset.FromUnixTimeSeconds(timestampSeconds).DateTime;
                    _accessDoor = accessDoor;
                    // Casting to an enum never fails, so an id outside the declared values is kept
                    // as a raw number and none of the info fields below is set.
                    _eventId = (RVOSEventLogEventId)eventId;

                    // The event info byte means something different for each event kind. Only the
                    // field matching the kind is filled; the others keep their default value 0.
                    switch (_eventId)
                    {
                        case RVOSEventLogEventId.EVN_SYSTEM_EVENT:
                            {
                                _sytemEvent = (RVOSEventLogSystemEvent)eventInfo;
                            }
                            break;
                        case RVOSEventLogEventId.EVN_INTERNAL_ERROR:
                            {
                                _internalError = (RVOSEventLogInternalError)eventInfo;
                            }
                            break;
                        // For this kind the event info byte is not decoded, so every info field
                        // keeps its default.
                        case RVOSEventLogEventId.EVN_BLACKLISTED_CREDENTIAL_DETECTED:
                            {
                                // Nieje implementovany v Evente 
                            }
                            break;
                        case RVOSEventLogEventId.EVN_ACCESS_GRANTED:
                            {
                                _accessGranted = (RVOSEventLogAccessGranted)eventInfo;
                            }
                            break;
                        case RVOSEventLogEventId.EVN_ACCESS_DENIED:
                            {
                                _accessDenied = (RVOSEventLogAccessDenied)eventInfo;
                            }
                            break;

                    }

                    _eventSource = (RVOSEventLogEventSource)eventSource;
                    // The upper four bits of the source data byte hold the source type and the
                    // lower four the source index. For example, 0x23 gives type 2, which is
                    // FUNCTION_KEY_LONG_PRESS, and index 3.
                    _sourceType = (RVOSEventLogEventSourceType)((sourceData >> 4) & 0xFF);
                    _sourceIndex = (sourceData & 0x0F);
                    _credentialId = credentialId;
                }
            }
        }

        /// <summary>
        /// Decodes the record immediately, so a malformed array makes the constructor throw.
        /// </summary>
        public RVOSEventLogEntry(byte[] bytes)
        {
            Deserialize(bytes);
        }

        public override string ToString()
        {
            // Enum.GetName returns null for an id that is not declared, and the interpolation then
            // prints nothing after "eventId:".
            return $"Time: {_timestamp} Door: {_accessDoor} eventId: {Enum.GetName(typeof(RVOSEventLogEventId), _eventId)}";
        }

        /// <summary>
        /// Typ udalosti
        /// </summary>
        public enum RVOSEventLogEventId
        {
            /// <summary>
            /// Systémová udalosť
            /// </summary>
            EVN_SYSTEM_EVENT = 0x04,

            /// <summary>
            /// Interná chyba
            /// </summary>
            EVN_INTERNAL_ERROR = 0x05,

            /// <summary>
            /// Karta na čiernej listine
            /// </summary>
            EVN_BLACKLISTED_CREDENTIAL_DETECTED = 0x08,

            /// <summary>
            /// Vstup povolený
            /// </summary>
            EVN_ACCESS_GRANTED = 0x0A,

            /// <summary>
            /// Vstup zamietnutý
            /// </summary>
            EVN_ACCESS_DENIED = 0x0B
        }

        /// <summary>
        /// Typ zdroje vyvolania udalosti alebo chyby
        /// </summary>
        public enum RVOSEventLogEventSourceType
        {
            /// <summary>
            /// Zdrojom je vstup.
            /// </summary>
            INPUT = 0x00,

            /// <summary>
            /// Zdrojom je aktivácia funkčnej klávesy
            /// </summary>
            FUNCTION_KEY = 0x01,

            /// <summary>
            /// Zdrojom je dlhé stlačenie funkčnej klávesy
            /// </summary>
            FUNCTION_KEY_LONG_PRESS = 0x02
        }

        /// <summary>
        /// Zdroj vyvolania udalosti alebo chyby
        /// </summary>
        public enum RVOSEventLogEventSource
        {
            /// <summary>
            /// Zdrojom udalosti je terminál 1
            /// </summary>
            TERMINAL_1 = 0x00,

            /// <summary>
            /// Zdrojom udalosti je terminál 2
            /// </summary>
            TERMINAL_2 = 0x01,

            /// <summary>
            /// Zdrojom udalosti je terminál 3
            /// </summary>
            TERMINAL_3 = 0x02,

            /// <summary>
            /// Zdrojom udalosti je terminál 4
            /// </summary>
            TERMINAL_4 = 0x03,

            /// <summary>
            /// Zdrojom udalosti je terminál 5
            /// </summary>
            TERMINAL_5 = 0x04,

            /// <summary>
            /// Zdrojom udalosti je terminál 6
            /// </summary>
            TERMINAL_6 = 0x05,

            /// <summary>
            /// Zdrojom udalosti je terminál 7
            /// </summary>
            TERMINAL_7 = 0x06,

            /// <summary>
            /// Zdrojom udalosti je terminál 8
            /// </summary>
            TERMINAL_8 = 0x07,

            /// <summary>
            /// Zdrojom udalosti je terminál 9
            /// </summary>
            TERMINAL_9 = 0x08,

            /// <summary>
            /// Zdrojom udalosti je terminál 10
            /// </summary>
            TERMINAL_10 = 0x09,

            /// <summary>
            /// Zdrojom udalosti je terminál 11
            /// </summary>
            TERMINAL_11 = 0x0A,

            /// <summary>
            /// Zdrojom udalosti je terminál 12
            /// </summary>
            TERMINAL_12 = 0x0B,

            /// <summary>
            /// Zdrojom udalosti je funkčný modul klávesnice
            /// </summary>
            FUNCTION_KEY_MODULE = 0x0C,

            /// <summary>
            /// Zdrojom udalosti je expandér 1
            /// </summary>
            EXPANDER_1 = 0x0D,

            /// <summary>
            /// Zdrojom udalosti je expandér 2
            /// </summary>
            EXPANDER_2 = 0x0E,

            /// <summary>
            /// Zdrojom udalosti je expandér 3
            /// </summary>
            EXPANDER_3 = 0x0F,

            /// <summary>
            /// Zdrojom udalosti sú interné vstupy napájacieho zdoja
            /// </summary>
            INTERNAL_INPUTS = 0x10
        }

        /// <summary>
        /// Systémová udalosť
        /// </summary>
        public enum RVOSEventLogSystemEvent
        {
            /// <summary>
            /// Identifikačnú hodnotu takúto nemá
            /// </summary>
            SYSEVN_UNDEFINED = 0x00,

            /// <summary>
            /// Po resete systému
            /// </summary>
            SYSEVN_SYSTEM_RESTART = 0x01,

            /// <summary>
            /// Po vyhradenom nastavení parametrov
            /// </summary>
            SYSEVN_SYSTEM_CONFIGURED = 0x02,

            /// <summary>
            /// Pri inicializácii a pri každej zmene reálneho času
            /// </summary>
            SYSEVN_RTC_VALUE_CHANGED = 0x80,

            SYSEVN_DOOR_CLOSED = 0x83,
            SYSEVN_ENTRY_IN_OFFICE_MODE = 0x84,
            SYSEVN_BLOCK_FLAG_ON = 0x85,
            SYSEVN_BLOCK_FLAG_OFF = 0x86,

            /// <summary>
            /// Pri otvorení prístupových dverí na prístupovom mieste
            /// napriek tomu, že nebol na uvedenom prístupovom mieste v systéme
            /// schválený vstup žiadnej osoby.
            /// </summary>
            SYSEVN_ALARM_DOOR_FORCED = 0x87,

            /// <summary>
            /// V prípade opustenia miesta pri otvorených dverí
            /// napriek tomu, že nebol na uvedenom prístupovom mieste v systéme
            /// schválený vstup žiadnej osoby.
            /// </summary>
            SYSEVN_ALARM_DOOR_OPEN_TOO_LONG = 0x88,

            /// <summary>
            /// Systémový alarm 1 vzniká zo spustenia funkčného vstupu, ktorému sa
            /// v nastavení priradí výnimočná udalosť Prekročenie maximálneho počtu chybne
            /// zadaných PIN kódov alebo nepovolených čísiel kariet po sebe
            /// </summary>
            SYSEVN_ALARM_FAILED_ATTEMPTS = 0x90,

            /// <summary>
            /// Osoba sa snaží opustiť nastavenú zónu bez evidčného vstupu keď je
            /// v zóne pod nastaveným minimlnym limitom (neplatí v režime Kiosk)
            /// </summary>
            SYSEVN_ALARM_LAZ_ATTEMPTED_TO_LEAVE_EMPTY_ZONE = 0x91,

            /// <summary>
            /// Do nastavenej zóny sa chce dostať množstvo osôb cez maximálny
            /// nastavený limit (neplatí v režime Kiosk)
            /// </summary>
            SYSEVN_ALARM_LAZ_EXCEEDED_MAX_VALUE = 0x92,

            /// <summary>
            /// Proprietárne nastavenie zmenené do defaultného nastavenia,
            /// čo inicializuje reštart
            /// </summary>
            SYSEVN_SYSTEM_FULLY_RECONFIGURED = 0x93,

            /// <summary>
            /// Priradenie funkcie inputu (funkcia: blokovanie dverí,
            /// promenádne režim, odvolanie všetkých aktívnych alarmov, Toggle
            /// dverí, povolenie pohybu v Anti-Pass-Back zóne, povolenie pohybu v
            /// Local Attendance Zone, deaktivácia všetkých alarmov, United-Logic,
            /// Toggle dverí).
            /// </summary>
            SYSEVN_INPUT_ACTIVATED = 0x94,

            /// <summary>
            /// Input aktivovaný z PC S/W
            /// </summary>
            SYSEVN_USER_DEFINED_INPUT_ACTIVATED = 0x95,

            /// <summary>
            /// Input deaktivovaný z PC S/W
            /// </summary>
            SYSEVN_USER_DEFINED_INPUT_DEACTIVATED = 0x96,

            /// <summary>
            /// Při první detekci ztráty komunikace OSDP.
            /// Ukládá se i za ostatních provozů.
            /// Použito pro Blacklist status 0x30
            /// </summary>
            SYSEVN_BUS_COMMUNICATION_LOST = 0x97,

            /// <summary>
            /// Ztráta komunikace se čtečkou s výrobním číslem
            /// vzniklá po konfliktu z důvodu duplicity SN.
            /// Ukládá se i za ostatních provozů.
            /// Použito pro Blacklist status 0x38
            /// </summary>
            SYSEVN_BUS_COMMUNICATION_LOST_CONFLICT = 0x98,

            /// <summary>
            /// Ztráta komunikace se čtečkou s výrobním číslem
            /// vzniklá po záměně čtečky na konfliktním káblu a
            /// jen v provozech 2,3,5 a 6.
            /// Použito pro Blacklist status 0x3A
            /// </summary>
            SYSEVN_BUS_COMMUNICATION_LOST_DIFFERENT = 0x99,

            /// <summary>
            /// Při první detekci obnovení komunikace OSDP.
            /// Použito pro Blacklist status 0x30
            /// </summary>
            SYSEVN_BUS_COMMUNICATION_RESTORED = 0x9A,

            /// <summary>
            /// Při první detekci opětovného instalování pôvodné čtečky
            /// s pôvodním výrobním číslem a jen v provozech 2,3,5 a 6.
            /// Použito pro Blacklist status 0x38 a 0x3A
            /// </summary>
            SYSEVN_BUS_COMMUNICATION_RESTORED_RE = 0x9B,

            /// <summary>
            /// Proprietárny režim blokovania pre servisný účel
            /// </summary>
            SYSEVN_PROPRIETARY_BLOCKING_MODE = 0x9C,

            /// <summary>
            /// Proprietárny režim blokovania pre servisný účel - ukončenie
            /// </summary>
            SYSEVN_PROPRIETARY_END_BLOCKING_MODE = 0x9D,

            /// <summary>
            /// Aktualizácia karty z automatickej aktualizácie karty bola úspešná (aktualizácia karty je v závislosti od
            /// nastavenia parametra Aktualizácia karty) - výsledná karta je ako parameter CredentialID v hlavičke eventu
            /// </summary>
            SYSEVN_CARD_UPDATED_SUCCESSFULLY = 0x9E,

            /// <summary>
            /// Emergency Mode activated
            /// </summary>
            SYSEVN_EMERGENCY_MODE_ACTIVATED = 0x9F,

            /// <summary>
            /// Emergency Mode deactivated
            /// </summary>
            SYSEVN_EMERGENCY_MODE_DEACTIVATED = 0xA0
        }

        /// <summary>
        /// Technická chyba
        /// </summary>
        public enum RVOSEventLogInternalError
        {
            ///<summary>
            /// Identifikačnú hodnotu takúto nemá 
            ///</summary>
            INTERR_UNDEFINED = 0x00,

            ///<summary>
            /// Watchdog : Reset CPU ap. 
            ///</summary>
            INTERR_WATCHDOG = 0x01,

            ///<summary>
            /// RTC integrity fail 
            ///</summary>
            INTERR_RTC_INTEGRITY = 0x02,

            /// <summary>
            /// Inicializácia systému NP 
            /// </summary>
            INTERR_READER_INITIALIZATION = 0x03,

            /// <summary>
            /// Konfigurácia Np 
            /// </summary>
            INTERR_READER_CONFIGURATION = 0x04,

            ///<summary>
            /// Chyba čiernej listiny 
            ///</summary>
            INTERR_BLACKLIST = 0x05,

            ///<summary>
            /// Nesprávny typ read disturbance – rôzne od 0xFE 
            ///</summary>
            INTERR_CARD_UPDATE_WRONG_TYPE = 0x06,

            ///<summary>
            /// Nesprávne pole update_request, update_flag, CredentialData 
            ///</summary>
            INTERR_CARD_UPDATE_WRONG_FORMAT = 0x07,

            ///<summary>
            ///Problém s prístupom podsystému zápisu kariet. 
            ///</summary>
            INTERR_CARD_UPDATE_WRITE = 0x09
        }

        /// <summary>
        /// Vstup zamietnutý
        /// </summary>
        public enum RVOSEventLogAccessDenied
        {
            ///<summary>
            /// vstup nie je povolený 
            ///</summary>
            ACCEVN_DENIED = 0x80,

            ///<summary>
            /// karta na čiernej listine 
            ///</summary>
            ACCEVN_DENIED_BLACKLIST = 0x82,

            ///<summary>
            /// karta vypršala alebo je z budúcnosti 
            ///</summary>
            ACCEVN_DENIED_VALIDITY = 0x83,

            ///<summary>
            /// porušenie anti-pass back pravidiel 
            ///</summary>
            ACCEVN_DENIED_APB_VIOLATION = 0x90,

            ///<summary>
            /// dvere sú blokované 
            ///</summary>
            ACCEVN_DENIED_BLOCKED = 0x91,

            ///<summary>
            /// osoba zadala nesprávny PIN 
            ///</summary>
            ACCEVN_DENIED_PIN_INCORRECT = 0x92,

            ///<summary>
            /// porušenie lokálnych alarm zone pravidiel 
            ///</summary>
            ACCEVN_DENIED_ALARM_ZONE_VIOLATION = 0x93,

            ///<summary>
            /// porušenie local attendance zone pravidiel 
            ///</summary>
            ACCEVN_DENIED_ATTENDANCE_VIOLATION = 0x94,

            ///<summary>
            /// porušenie interlocking pravidiel 
            ///</summary>
            ACCEVN_DENIED_INTERLOCKING_VIOLATION = 0x95
        }

        /// <summary>
        /// Vstup povolený
        /// </summary>
        public enum RVOSEventLogAccessGranted
        {
            ///<summary>
            ///Identifikačnú hodnotu takúto nemá  
            ///</summary>
            ACCEVN_UNDEFINED = 0x00,

            ///<summary>
            ///Vstup povolený s uvoľnením dverí na defaultný čas  
            ///</summary>
            ACCEVN_GRANTED = 0x01,

            ///<summary>
            ///Stlačenie tlačidla či odovzdanie karty platnej v rámci zvoleného prístupového miesta  
            ///</summary>
            ACCEVN_GRANTED_DEFAULT_TIME = 0x02,

            ///<summary>
            ///Vstup povolený s rozšíreným uvoľnením dverí  
            ///</summary>
            ACCEVN_GRANTED_EXTENDED_TIME = 0x03,

            ///<summary>
            ///Vstup povolený s uvoľnením dverí na defaultný čas  pri toggle otvorení  
            ///</summary>
            ACCEVN_GRANTED_TOGGLE_UNLOCK = 0x04,

            ///<summary>
            ///Vstup povolený s uvoľnením dverí na defaultný čas  pri toggle zatvorení  
            ///</summary>
            ACCEVN_GRANTED_TOGGLE_LOCK = 0x05
        }
    }
}
