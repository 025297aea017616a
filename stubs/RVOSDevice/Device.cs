// Part of the RVOS device stand-in (stubs/RVOSDevice): the device itself. Every command is a
// path; every answer is worked out from what the device was sent and from its own state.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;

namespace RVOSDevice
{
    public sealed class DeviceSettings
    {
        public string Address = "127.0.0.1";
        public int Port = 2121;
        public string User = "admin";
        public string Password = "admin";
        public byte[] Key = new byte[16];
        public int NotifyPort = 5005;
        /// <summary>Modules on the device's bus, found by a bus search: name:id:firmware.</summary>
        public List<string> BusModules = new List<string>();
    }

    public sealed class Device
    {
        public const string FirmwareVersion = "RVOS-SIM 1.0";
        public const int MaxEvents = 1024, EntriesPerFile = 32;

        private sealed class Job
        {
            public string Command;
            public int Polls;
            public string Error;
        }

        private readonly DeviceSettings _settings;
        private readonly Handshake _handshake;
        private readonly object _lock = new object();
        private readonly Dictionary<string, Job> _jobs = new Dictionary<string, Job>();
        /// <summary>The configuration file last written, applied by the next decompose.</summary>
        private byte[] _configurationUpload;
        private readonly SortedDictionary<uint, SubFile> _credentials = new SortedDictionary<uint, SubFile>();
        private readonly SortedDictionary<uint, SubFile> _schedules = new SortedDictionary<uint, SubFile>();
        private SubFile _blacklist = new SubFile { Type = 'B' };
        private SubFile _parameters = new SubFile { Type = 'P', Content = Encoding.ASCII.GetBytes("START;\r\nSTOP;\r\n") };
        private readonly List<byte[]> _events = new List<byte[]>();
        private readonly HashSet<uint> _inside = new HashSet<uint>();
        private readonly Dictionary<uint, byte> _lastLogins = new Dictionary<uint, byte>();
        private readonly HashSet<uint> _blockedDoors = new HashSet<uint>(), _officeDoors = new HashSet<uint>();
        private readonly HashSet<(uint Door, uint Function)> _virtualInputs = new HashSet<(uint, uint)>();
        private List<string> _busDevices = new List<string>();
        private TimeSpan _clockOffset;
        private uint _presenceCount;
        private bool _failureMode;

        public Device(DeviceSettings settings)
        {
            _settings = settings;
            _handshake = new Handshake(settings.Key);
        }

        public byte[] Firmware { get; private set; }

        public DateTime Clock => DateTime.UtcNow + _clockOffset;

        public event Action<string> CommandHandled;

        /// <summary>A RETR of a path: the answer bytes.</summary>
        public byte[] Retrieve(string rawPath)
        {
            lock (_lock)
            {
                var path = Authorize(rawPath);
                var answer = path == null ? Status("FAILED", 0, rawPath, "E_FILE_PATH") : Answer(path);
                CommandHandled?.Invoke("RETR " + (path ?? rawPath));
                return answer;
            }
        }

        /// <summary>A STOR of a path: the device keeps what it was sent, and refuses a path it can't authorize.</summary>
        public void Store(string rawPath, byte[] data)
        {
            lock (_lock)
            {
                var path = Authorize(rawPath);
                CommandHandled?.Invoke("STOR " + (path ?? rawPath));
                if (path == null) throw new IOException("E_FILE_PATH");
                if (path == "/write/firmware")
                    Firmware = data;
                else if (path.StartsWith("/write/user"))
                    Finish("/write/user/status", "write user", Apply(data, 'C'));
                else if (path == "/write/blacklist" || path == "/write/schedules" || path == "/write/params")
                    Finish(path + "/status", "write " + path.Substring(7), Apply(data, path == "/write/blacklist" ? 'B' : path == "/write/params" ? 'P' : 'S'));
                else if (path == "/write/config/data")
                    _configurationUpload = data;
            }
        }

        /// <summary>A card shown at a door's reader: access is decided, logged and remembered.</summary>
        public bool PresentCredential(uint cardId, uint door, bool entering)
        {
            lock (_lock)
            {
                var found = _credentials.Where(c => c.Value.Content.Length >= 4 && BitConverter.ToUInt32(c.Value.Content, 0) == cardId).Select(c => (uint?)c.Key).FirstOrDefault();
                byte reason = 0x80;
                if (found is uint uid)
                {
                    var content = _credentials[uid].Content;
                    var blacklisted = ReadBlacklist().Any(b => b.Id == cardId && b.Expiry > Clock);
                    if (blacklisted) reason = 0x82;
                    else if (Clock < BcdDate(content, 12) || Clock > BcdDate(content, 18)) reason = 0x83;
                    else if (_blockedDoors.Contains(door)) reason = 0x91;
                    else if (entering && _inside.Contains(uid)) reason = 0x90;
                    else reason = 0;
                    _lastLogins[uid] = (byte)((door & 7) | ((entering ? 1u : 2u) << 3) | (reason == 0 ? 0x20u : 0));
                    if (reason == 0)
                    {
                        if (entering) { _inside.Add(uid); _presenceCount++; }
                        else if (_inside.Remove(uid) && _presenceCount > 0) _presenceCount--;
                    }
                }
                Log(reason == 0 ? (byte)0x0A : (byte)0x0B, reason, door, cardId);
                return reason == 0;
            }
        }

        private string Authorize(string rawPath)
        {
            var path = "/" + rawPath.TrimStart('/');
            if (path.StartsWith("/cmd/auth")) return path;
            var slash = path.IndexOf('/', 1);
            if (!_handshake.IsAuthenticated || slash != 17) return null;
            var bare = path.Substring(slash);
            return _handshake.Mac(bare).Substring(0, 16) == path.Substring(1, 16) ? bare : null;
        }

        private byte[] Answer(string path)
        {
            var parts = path.Split('/', StringSplitOptions.RemoveEmptyEntries);
            var last = parts[parts.Length - 1];
            switch (path)
            {
                case "/cmd/auth": return Json(new { rnd = _handshake.Start() });
                case "/read/version": return Json(new { ver = FirmwareVersion });
                case "/cmd/status": return Json(new { stat = "SUCCESS", progress = 100, cmd = "status", misc = (string)null, error = new { code = 0, desc = "" }, time = new DateTimeOffset(Clock).ToUnixTimeSeconds(), events = _events.Count, firmware = Firmware?.Length ?? 0 });
                case "/cmd/eventlog": return Json(EventBuffer());
                case "/read/config": case "/read/schedules": case "/read/blacklist": case "/read/params":
                    return Start(path + "/status", "read " + last, null);
                case "/read/config/data": return Oss(_credentials.Values.Append(_blacklist).Concat(_schedules.Values).Append(_parameters));
                case "/read/schedules/data": return Oss(_schedules.Values);
                case "/read/blacklist/data": return Oss(new[] { _blacklist });
                case "/read/params/data": return Oss(new[] { _parameters });
                case "/write/config": return Start("/write/config/status", "decompose config", Decompose());
                case "/cmd/devices/search":
                    _busDevices = new List<string>();
                    return Start("/cmd/devices/search/status", "devices search", null);
                case "/cmd/devices": return Oss(Encoding.UTF8.GetBytes(JsonSerializer.Serialize(new { devices = _busDevices.Select(BusDevice) })), 1);
                case "/cmd/break":
                    foreach (var job in _jobs.Values.Where(j => j.Polls > 0)) { job.Polls = 0; job.Error = "E_UNKNOWN"; }
                    return Status("SUCCESS", 100, "break", null);
                case "/cmd/switch":
                    Log(0x04, 0x93, 0, 0);
                    return Status("SUCCESS", 100, "switch", null);
                case "/cmd/restart":
                    _jobs.Clear();
                    Log(0x04, 0x01, 0, 0);
                    return Status("SUCCESS", 100, "restart", null);
            }
            if (path.StartsWith("/cmd/auth/ext/")) return Json(new { verified = _handshake.VerifyExternal(last) });
            if (path.StartsWith("/cmd/auth/int/")) return Json(new { @int = _handshake.AnswerInternal(last) });
            if (parts.Length == 3 && path.StartsWith("/read/user/"))
                return _credentials.ContainsKey(uint.Parse(last)) ? Start(path.Replace("/read/user/", "/read/user/status/"), "read user", null) : Status("FAILED", 0, "read user", "E_CRD_UID");
            if (path.StartsWith("/read/user/data/"))
                return _credentials.TryGetValue(uint.Parse(last), out var credential) ? Oss(new[] { credential }) : Status("FAILED", 0, "read user", "E_CRD_UID");
            if (path.StartsWith("/read/eventlog/")) return EventFile(uint.Parse(last));
            if (path.StartsWith("/write/time/"))
            {
                _clockOffset = DateTimeOffset.FromUnixTimeSeconds(long.Parse(last)).UtcDateTime - DateTime.UtcNow;
                Log(0x04, 0x80, 0, 0);
                return Status("SUCCESS", 100, "time", null);
            }
            if (path.StartsWith("/cmd/getuid/"))
            {
                var cardId = Convert.ToUInt32(last, 16);
                var uid = _credentials.Where(c => c.Value.Content.Length >= 4 && BitConverter.ToUInt32(c.Value.Content, 0) == cardId).Select(c => (uint?)c.Key).FirstOrDefault();
                return Json(new { exist = uid.HasValue, uid = uid ?? 0 });
            }
            if (path.StartsWith("/cmd/api/")) return Api(last);
            if (_jobs.TryGetValue(path, out var running)) return Poll(running);
            return Status("FAILED", 0, path, "E_FILE_PATH");
        }

        private byte[] Api(string command)
        {
            var opcode = Convert.ToByte(command.Substring(0, 2), 16);
            uint Arg(int start, int length) => Convert.ToUInt32(command.Substring(start, length), 16);
            switch (opcode)
            {
                case 0x01:
                    if (!_credentials.ContainsKey(Arg(2, 4))) return Status("FAILED", 0, "api", "E_CRD_UID");
                    _inside.Remove(Arg(2, 4));
                    return Status("SUCCESS", 100, "api", null);
                case 0x02: return Json(new { count = _presenceCount });
                case 0x03:
                    _presenceCount = Arg(2, 4);
                    return Status("SUCCESS", 100, "api", null);
                case 0x04: return Json(new { armed = _blockedDoors.Count > 0 });
                case 0x05: return Json(new { armed = _blockedDoors.Contains(Arg(2, 2)) });
                case 0x06: return Json(new { occupied = _officeDoors.Contains(Arg(2, 2)) });
                case 0x07: return Json(new { failure = _failureMode });
                case 0x08:
                    _lastLogins.TryGetValue(Arg(2, 4), out var login);
                    return Json(new { access_door = login & 7, access_granted = (login & 0x20) != 0, terminal = new[] { "undefined", "in", "out", "undefined" }[(login >> 3) & 3] });
                case 0x09:
                    var users = _credentials.Count == 0 ? 0 : (int)_credentials.Keys.Max() + 1;
                    return Oss(Enumerable.Range(0, users).Select(u => _lastLogins.TryGetValue((uint)u, out var b) ? b : (byte)0).ToArray(), 1);
                case 0x0a:
                    var input = (Arg(4, 2), Arg(6, 4));
                    var set = Arg(2, 2) == 1;
                    if (set ? _virtualInputs.Add(input) : _virtualInputs.Remove(input)) Log(0x04, set ? (byte)0x95 : (byte)0x96, input.Item1, 0);
                    return Status("SUCCESS", 100, "api", null);
                case 0x0b: case 0x0c:
                    if (opcode == 0x0b ? _blockedDoors.Add(Arg(2, 2)) : _blockedDoors.Remove(Arg(2, 2))) Log(0x04, opcode == 0x0b ? (byte)0x9C : (byte)0x9D, Arg(2, 2), 0);
                    return Status("SUCCESS", 100, "api", null);
                case 0x0d: case 0x0e:
                    if (opcode == 0x0d ? _officeDoors.Add(Arg(2, 2)) : _officeDoors.Remove(Arg(2, 2))) Log(0x04, 0x84, Arg(2, 2), 0);
                    return Status("SUCCESS", 100, "api", null);
            }
            return Status("NOT_IMPLEMENTED", 0, "api", "E_UNKNOWN");
        }

        /// <summary>Applies an uploaded file of subfiles of one type; null when it went well.</summary>
        private string Apply(byte[] file, char type)
        {
            List<SubFile> files;
            try { files = SubFile.ReadAll(OssFile.Decrypt(_settings.Key, file)); }
            catch (InvalidDataException exc) { return exc.Message; }
            catch (Exception) { return "E_DECRYPT"; }
            if (files.Count == 0 || files.Any(f => f.Type != type)) return "E_SUBFILE_HEADER";
            if (type == 'S')
                _schedules.Clear();
            foreach (var f in files)
            {
                if (type == 'C' && f.Content.Length == 0)
                {
                    if (!_credentials.Remove(f.Number)) return "E_CRD_UID";
                    continue;
                }
                if (type == 'C') { _credentials[f.Number] = f; Log(0x04, 0x9E, 0, BitConverter.ToUInt32(f.Content, 0)); }
                if (type == 'S') _schedules[f.Number] = f;
                if (type == 'B') _blacklist = f;
                if (type == 'P') _parameters = f;
            }
            return null;
        }

        private string Decompose()
        {
            var file = _configurationUpload;
            if (file == null) return "E_FILE_ACCESS_OPEN";
            List<SubFile> files;
            try { files = SubFile.ReadAll(OssFile.Decrypt(_settings.Key, file)); }
            catch (Exception exc) { _failureMode = true; return exc is InvalidDataException ? exc.Message : "E_DECOMPOSE"; }
            if (files.Any(f => "CSBP".IndexOf(f.Type) < 0)) { _failureMode = true; return "E_SUBFILE_HEADER"; }
            _credentials.Clear();
            _schedules.Clear();
            foreach (var f in files)
            {
                if (f.Type == 'C') _credentials[f.Number] = f;
                if (f.Type == 'S') _schedules[f.Number] = f;
                if (f.Type == 'B') _blacklist = f;
                if (f.Type == 'P') _parameters = f;
            }
            _failureMode = false;
            Log(0x04, 0x02, 0, 0);
            return null;
        }

        private byte[] Start(string statusPath, string command, string error)
        {
            _jobs[statusPath] = new Job { Command = command, Polls = 2, Error = error };
            return Status("PROCESSING", 0, command, null);
        }

        private void Finish(string statusPath, string command, string error)
        {
            _jobs[statusPath] = new Job { Command = command, Polls = 1, Error = error };
        }

        private byte[] Poll(Job job)
        {
            if (job.Polls-- > 0) return Status("PROCESSING", 100 / (job.Polls + 2), job.Command, null);
            if (job.Command == "devices search") _busDevices = _settings.BusModules.ToList();
            return job.Error == null ? Status("SUCCESS", 100, job.Command, null) : Status("FAILED", 100, job.Command, job.Error);
        }

        private static object BusDevice(string module)
        {
            var f = module.Split(':');
            return new { name = f[0], cc = 1u, id = uint.Parse(f[1]), fv = f.Length > 2 ? f[2] : "", objects = new[] { new { de = f[0] + " door", cm = "", df = 1u, ot = 1u } } };
        }

        private IEnumerable<(uint Id, DateTime Expiry)> ReadBlacklist()
        {
            for (var i = 0; i + 10 <= _blacklist.Content.Length; i += 10)
                if (_blacklist.Content.Skip(i).Take(10).Any(b => b != 0))
                    yield return (BitConverter.ToUInt32(_blacklist.Content, i), BcdDate(_blacklist.Content, i + 4));
        }

        private static DateTime BcdDate(byte[] data, int at)
        {
            int B(int i) => (data[at + i] >> 4) * 10 + (data[at + i] & 0x0f);
            try { return new DateTime(B(0) * 100 + B(1), B(2), B(3), B(4), B(5), 0); }
            catch (ArgumentException) { return DateTime.MinValue; }
        }

        private object EventBuffer()
        {
            var newest = Math.Max(_events.Count - 1, 0);
            return new { head = newest % MaxEvents, tail = _events.Count > MaxEvents ? (newest + 1) % MaxEvents : 0, size = Math.Min(_events.Count, MaxEvents), max = MaxEvents, entries_per_file = EntriesPerFile, index = newest / MaxEvents };
        }

        private byte[] EventFile(uint file)
        {
            var epoch = Math.Max(_events.Count - 1, 0) / MaxEvents * MaxEvents;
            var plain = new byte[EntriesPerFile * 16];
            for (var i = 0; i < EntriesPerFile; i++)
            {
                var index = epoch + (int)file * EntriesPerFile + i;
                if (index < _events.Count) _events[index].CopyTo(plain, i * 16);
            }
            return Oss(plain, 1);
        }

        private void Log(byte eventId, byte info, uint door, uint credentialId)
        {
            var entry = new byte[16];
            BitConverter.GetBytes((uint)new DateTimeOffset(Clock).ToUnixTimeSeconds()).CopyTo(entry, 0);
            BitConverter.GetBytes((ushort)door).CopyTo(entry, 4);
            entry[6] = eventId;
            entry[7] = info;
            entry[9] = (byte)Math.Min(door, 11);
            entry[11] = (byte)entry.Take(11).Sum(b => b);
            BitConverter.GetBytes(credentialId).CopyTo(entry, 12);
            _events.Add(entry);
            using var udp = new UdpClient();
            var message = Json(EventBuffer());
            udp.Send(message, message.Length, "127.0.0.1", _settings.NotifyPort);
        }

        private byte[] Oss(IEnumerable<SubFile> files) => OssFile.Encrypt(_settings.Key, SubFile.WriteAll(files), files.Count());

        private byte[] Oss(byte[] plain, int count) => OssFile.Encrypt(_settings.Key, plain, count);

        private static byte[] Json(object value) => JsonSerializer.SerializeToUtf8Bytes(value);

        private static byte[] Status(string stat, int progress, string command, string error) =>
            Json(new { stat, progress, cmd = command, misc = (string)null, error = new { code = error == null ? 0 : 1, desc = error ?? "" } });
    }
}
