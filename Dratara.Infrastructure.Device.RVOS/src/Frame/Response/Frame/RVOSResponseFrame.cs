/*
 * Sorts raw frame bytes into two kinds. An 'OSS' prefix marks a binary frame; anything else must
 * parse as JSON, and the parsed document is kept as Document. IsValid stays false until Parse
 * succeeds.
 */
using System.Text.Json;
using NLog;

namespace Dratara.Infrastructure.Device.RVOS.Frame.Response.Frame
{
    public class RVOSResponseFrame
    {
        private bool _isValid;
        private byte[] _frameDataBytes;
        private JsonDocument _document;
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        public void Parse(byte[] frameBytes)
        {
            _frameDataBytes = frameBytes;
            
            // The array must not be empty, and it needs three bytes when it starts with 'O' or
            // 'OS'; otherwise the indexing throws.
            if (_frameDataBytes[0] == 'O' && _frameDataBytes[1] == 'S' && _frameDataBytes[2] == 'S')
            {
                _isValid = true;
            }
            else
            {
                try
                {
                    _document = JsonDocument.Parse(frameBytes);
                    _isValid = true;
                }
                catch (JsonException ex)
                {
                    _isValid = false;
                    _logger.Trace($"RVOSResponseFrame => {ex.Message}");
                }
            }
        }

        public byte[] DataBytes()
        {
            return _frameDataBytes;
        }
        public JsonDocument Document => _document;
        public bool IsValid => _isValid;
    }
}
