/*
 * Turns a JSON device list, given as plain or AES-encrypted bytes, into RVOSBusDevicesDevice
 * records, each holding a list of RVOSBusDevicesDeviceObject entries. The byte constructor and
 * Decrypt both fill PlainData and then call Deserialize, which replaces Devices on every call.
 * Decrypt relies on Key and IV from RVOSObject being set first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace Dratara.Infrastructure.Device.RVOS.Objects
{
    public class RVOSBusDevices : RVOSObject
    {
        public IList<RVOSBusDevicesDevice> Devices;

        /// <summary>
        /// Held only while Deserialize runs and disposed in its finally block. GetString returns
        /// new strings, so the built records stay usable after disposal.
        /// </summary>
        private JsonDocument document;

        public RVOSBusDevices()
        {

        }

        public RVOSBusDevices(byte[] bytes)
        {
            PlainData = bytes;
            Deserialize();
        }

        public void Decrypt(byte[] bytes)
        {
            DecryptData(bytes);
            Deserialize();
        }

        public void Deserialize()
        {
            // Parsing stops at the first zero byte, so zero fill left after the JSON text, such as
            // block padding from decryption, never reaches the parser. With no zero byte the whole
            // array is parsed.
            var cutoff = Array.IndexOf(PlainData, (byte)0);
            if (cutoff < 0) cutoff = PlainData.Length;
            document = JsonDocument.Parse(PlainData.Take(cutoff).ToArray());

            try
            {
                Devices = new List<RVOSBusDevicesDevice>();
                // Every listed key must be present and every numeric one must fit a UInt32.
                // Otherwise the JsonElement accessor throws and the exception propagates out of
                // Deserialize.
                foreach (JsonElement el_dev in document.RootElement.GetProperty("devices").EnumerateArray())
                {
                    RVOSBusDevicesDevice device = new RVOSBusDevicesDevice();
                    device.Name = el_dev.GetProperty("name").GetString();
                    device.ConfigurationIdentificationCode = el_dev.GetProperty("cc").GetUInt32();
                    device.Identifier = el_dev.GetProperty("id").GetUInt32();
                    device.FirmwareVersion = el_dev.GetProperty("fv").GetString();
                    var jsonDevices = el_dev.GetProperty("objects");
                    device.Objects = new List<RVOSBusDevicesDeviceObject>();
                    foreach (JsonElement jsonObject in jsonDevices.EnumerateArray())
                    {
                        RVOSBusDevicesDeviceObject deviceObject = new RVOSBusDevicesDeviceObject();
                        deviceObject.Description = jsonObject.GetProperty("de").GetString();
                        deviceObject.Comment = jsonObject.GetProperty("cm").GetString();
                        deviceObject.DefaultFunctionCode = jsonObject.GetProperty("df").GetUInt32();
                        deviceObject.ObjectTypeCode = jsonObject.GetProperty("ot").GetUInt32();

                        device.Objects.Add(deviceObject);
                    }
                    Devices.Add(device);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                document.Dispose();
            }
        }
    }

    public class RVOSBusDevicesDevice
    {
        public string Name;
        public UInt32 ConfigurationIdentificationCode;
        public UInt32 Identifier;
        public string FirmwareVersion;
        public IList<RVOSBusDevicesDeviceObject> Objects;
    }

    public class RVOSBusDevicesDeviceObject
    {
        public string Description;
        public String Comment;
        public UInt32 DefaultFunctionCode;
        public UInt32 ObjectTypeCode;
    }
}
