/*
 * Base class for decoded responses. The frame constructor stores the frame and, if it is valid,
 * lets the subclass parse its data bytes. Any exception is only logged, so the caller still gets a
 * possibly half-parsed response.
 */
using NLog;
using Dratara.Infrastructure.Device.RVOS.Frame.Response.Frame;
using System;
using System.Text.Json;

namespace Dratara.Infrastructure.Device.RVOS.Frame.Response.Base
{
    public abstract class RVOSResponse
    {
        protected RVOSResponseFrame ResponseFrame;
        private readonly JsonDocument _document;
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();
        
        protected abstract void ParseResponseBytes(byte[] resposeBytes);
        
        protected RVOSResponse(RVOSResponseFrame responseFrame)
        {
            ResponseFrame = responseFrame;

            try
            {
                if (IsValid())
                {
                    // This virtual call runs before the subclass constructor body, so overrides
                    // must rely only on the bytes passed in.
                    ParseResponseBytes(responseFrame.DataBytes());
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message);
            }
        }
        
        protected RVOSResponse(JsonDocument document)
        {
            _document = document;
        }

        public virtual bool IsValid()
        {
            return ResponseFrame.IsValid;
        }
    }
}
