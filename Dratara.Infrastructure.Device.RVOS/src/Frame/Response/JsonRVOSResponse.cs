/*
 * Parses the frame's data bytes again into a JsonDocument of its own, separate from the frame's
 * Document.
 */
using Dratara.Infrastructure.Device.RVOS.Frame.Response.Base;
using Dratara.Infrastructure.Device.RVOS.Frame.Response.Frame;
using System;
using System.Text.Json;
using NLog;

namespace Dratara.Infrastructure.Device.RVOS.Frame.Response
{
    public class JsonRVOSResponse : RVOSResponse
    {
        private JsonDocument _document;
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();
        
        public JsonRVOSResponse(RVOSResponseFrame responseFrame) : base(responseFrame)
        {
        }

        protected override void ParseResponseBytes(byte[] resposeBytes)
        {
            try
            {
                _document = JsonDocument.Parse(resposeBytes);
            }
            catch (Exception ex)
            {
                // A parse error is only logged at trace level and leaves Document null, so the
                // base constructor never sees the exception.
                _logger.Trace($"JsonRVOSResponse => {ex.Message}");
            }
        }

        public JsonDocument Document => _document;
    }
}
