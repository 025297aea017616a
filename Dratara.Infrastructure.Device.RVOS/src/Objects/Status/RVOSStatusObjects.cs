/*
 * Reads a status report from a JSON document into an RVOSStatus with a nested RVOSStatusError. The
 * constructor pulls the stat, progress, cmd, misc and error properties and maps the status text
 * onto RVOSStatusType. It hands the error object to RVOSStatusError, which keeps the numeric code
 * and description and derives an error kind from the description text.
 */
using System;
using System.Text;
using System.Text.Json;

namespace Dratara.Infrastructure.Device.RVOS.Objects.Status
{
    public class RVOSStatus
    {
        public string Command { get; }
        public RVOSStatusType Status { get; }
        /// <summary>
        /// The raw status text is kept so that ToString prints it exactly as received.
        /// </summary>
        private string _statusString;
        public string Miscellaneous { get; }
        public int Progress { get; }
        public RVOSStatusError Error { get; }

        public RVOSStatus(JsonDocument document)
        {
            // A missing property or a value of the wrong JSON kind makes the JsonElement accessor
            // throw, and that exception propagates out of the constructor.
            try
            {
                var element = document.RootElement;

                _statusString = element.GetProperty("stat").GetString();
                Status = GetStatusType(_statusString);
                Progress = element.GetProperty("progress").GetInt32();
                Command = element.GetProperty("cmd").GetString();
                Miscellaneous = element.GetProperty("misc").GetString();
                Error = new RVOSStatusError(element.GetProperty("error"));
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// The status text must match one of the listed upper-case strings exactly. Anything else,
        /// including a different case such as "success", throws.
        /// </summary>
        private RVOSStatusType GetStatusType(string statusString)
        {
            switch (statusString)
            {
                case "SUCCESS":
                    {
                        return RVOSStatusType.SUCCESS;
                    }
                case "FAILED":
                    {
                        return RVOSStatusType.FAILED;
                    }
                case "PROCESSING":
                    {
                        return RVOSStatusType.PROCESSING;
                    }
                case "BUSY":
                    {
                        return RVOSStatusType.BUSY;
                    }
                case "HALTED":
                    {
                        return RVOSStatusType.HALTED;
                    }
                case "UNKNOWN":
                    {
                        return RVOSStatusType.UNKNOWN;
                    }
                case "NOT_IMPLEMENTED":
                    {
                        return RVOSStatusType.NOT_IMPLEMENTED;
                    }
                default:
                    {
                        throw new Exception("Unknwon status");
                    }
            }
        }

        public override string ToString()
        {
            return $"Command: {Command} Status: {_statusString} Progress: {Progress} Error: { Error.ToString() }";
        }
    }

    public class RVOSStatusError
    {
        public enum RVOSErrorType
        {
            E_UNKNOWN,
            E_FILE_HEADER_SIZE,
            E_FILE_HEADER_TYPE,
            E_FILE_HEADER_VERSION,
            E_FILE_HEADER_DATE,
            E_FILE_HEADER_IV,
            E_FILE_ALIGN,
            E_FILE_ACCESS_READ,
            E_FILE_ACCESS_WRITE,
            E_FILE_ACCESS_OPEN,
            E_FILE_ACCESS_SIZE,
            E_FILE_SIZE,
            E_FILE_PATH,
            E_SUBFILE_HEADER,
            E_SUBFILE_SIZE,
            E_BUF_SIZE,
            E_CRD_UID,
            E_CRD_DESC_LEN,
            E_APPEND_PARAMS,
            E_APPEND_SCHD,
            E_APPEND_BLST,
            E_APPEND_CRD,
            E_READ_PARAMS,
            E_READ_BLST,
            E_READ_SCHD,
            E_READ_CRD,
            E_READ_CONFIG,
            E_DECOMPOSE,
            E_CHECKSUM,
            E_ENCRYPT,
            E_DECRYPT,
            E_DEVICES_SEARCH_FAILED,

        }
        public int Code { get; }
        public string Description { get; }
        public RVOSErrorType ErrorType { get { return GetErrorType();  } }

        public RVOSStatusError(JsonElement element)
        {
            try
            {
                // Both code and desc are required, and code must be a JSON number that fits an
                // Int32.
                Code = element.GetProperty("code").GetInt32();
                Description = element.GetProperty("desc").GetString();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public override string ToString()
        {
            return $"Code: {Code} Description: {Description}";
        }

        /// <summary>
        /// Matches Description against the enum member names rather than using Code. A description
        /// of "E_CHECKSUM" gives E_CHECKSUM, while any other text, including null, falls back to
        /// E_UNKNOWN. The scan runs again on every read of ErrorType.
        /// </summary>
        private RVOSErrorType GetErrorType()
        {
            foreach (RVOSErrorType err in Enum.GetValues(typeof(RVOSErrorType)))
            {
                if (Description == err.ToString())
                {
                    return err;
                }
            }

            return RVOSErrorType.E_UNKNOWN;
        }

    }
}
