// Part of the RVOS device stand-in (stubs/RVOSDevice): the device's FTP face, on
// FubarDev.FtpServer. Every path is a command: reading one asks the device, writing one hands it
// the file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Claims;
using System.Threading;
using System.Threading.Tasks;
using FubarDev.FtpServer;
using FubarDev.FtpServer.AccountManagement;
using FubarDev.FtpServer.BackgroundTransfer;
using FubarDev.FtpServer.FileSystem;
using FubarDev.FtpServer.FileSystem.Generic;
using Microsoft.Extensions.DependencyInjection;

namespace RVOSDevice
{
    public sealed class FtpHost : IAsyncDisposable
    {
        private readonly ServiceProvider _services;
        private readonly IFtpServerHost _host;

        private FtpHost(ServiceProvider services)
        {
            _services = services;
            _host = services.GetRequiredService<IFtpServerHost>();
        }

        public Device Device { get; private set; }

        public static async Task<FtpHost> StartAsync(DeviceSettings settings)
        {
            var device = new Device(settings);
            var services = new ServiceCollection()
                .AddLogging()
                .AddSingleton(device)
                .AddSingleton<IMembershipProvider>(new Membership(settings.User, settings.Password))
                .AddSingleton<IFileSystemClassFactory, DeviceFileSystemFactory>()
                .AddFtpServer(builder => builder.UseSingleRoot())
                .Configure<FtpServerOptions>(o => { o.ServerAddress = settings.Address; o.Port = settings.Port; })
                .Configure<SimplePasvOptions>(o => o.PublicAddress = System.Net.IPAddress.Parse(settings.Address))
                .BuildServiceProvider();
            var host = new FtpHost(services) { Device = device };
            await host._host.StartAsync(CancellationToken.None);
            return host;
        }

        public async ValueTask DisposeAsync()
        {
            await _host.StopAsync(CancellationToken.None);
            await _services.DisposeAsync();
        }

        private sealed class Membership : IMembershipProvider
        {
            private readonly string _user, _password;

            public Membership(string user, string password) { _user = user; _password = password; }

            public Task<MemberValidationResult> ValidateUserAsync(string username, string password)
            {
                if (username != _user || password != _password)
                    return Task.FromResult(new MemberValidationResult(MemberValidationStatus.InvalidLogin));
                var identity = new ClaimsIdentity(new[] { new Claim(ClaimsIdentity.DefaultNameClaimType, username) }, "device");
                return Task.FromResult(new MemberValidationResult(MemberValidationStatus.AuthenticatedUser, new ClaimsPrincipal(identity)));
            }
        }

        private sealed class DeviceFileSystemFactory : IFileSystemClassFactory
        {
            private readonly Device _device;

            public DeviceFileSystemFactory(Device device) { _device = device; }

            public Task<IUnixFileSystem> Create(IAccountInformation accountInformation) => Task.FromResult<IUnixFileSystem>(new DeviceFileSystem(_device));
        }

        /// <summary>A path on the device: a folder on the way to a command and the command itself.</summary>
        private sealed class Entry : IUnixDirectoryEntry, IUnixFileEntry
        {
            private static readonly IUnixPermissions All = new GenericUnixPermissions(new GenericAccessMode(true, true, true), new GenericAccessMode(true, true, true), new GenericAccessMode(true, true, true));
            private readonly DeviceFileSystem _fileSystem;

            public Entry(DeviceFileSystem fileSystem, string path) { _fileSystem = fileSystem; Path = path; }

            public string Path { get; }
            public string Name => Path.Split('/').Last();
            public IUnixPermissions Permissions => All;
            public DateTimeOffset? LastWriteTime => DateTimeOffset.Now;
            public DateTimeOffset? CreatedTime => DateTimeOffset.Now;
            public long NumberOfLinks => 1;
            public string Owner => "device";
            public string Group => "device";
            public bool IsRoot => Path.Length == 0;
            public bool IsDeletable => false;
            public long Size => _fileSystem.Answer(Path).Length;
        }

        private sealed class DeviceFileSystem : IUnixFileSystem
        {
            private readonly Device _device;
            /// <summary>An answer worked out for SIZE waits here for the RETR that follows.</summary>
            private readonly Dictionary<string, byte[]> _answers = new Dictionary<string, byte[]>();

            public DeviceFileSystem(Device device) { _device = device; Root = new Entry(this, ""); }

            public bool SupportsAppend => false;
            public bool SupportsNonEmptyDirectoryDelete => false;
            public StringComparer FileSystemEntryComparer => StringComparer.Ordinal;
            public IUnixDirectoryEntry Root { get; }

            public byte[] Answer(string path)
            {
                lock (_answers)
                {
                    if (!_answers.TryGetValue(path, out var answer))
                        _answers[path] = answer = _device.Retrieve(path);
                    return answer;
                }
            }

            public Task<IReadOnlyList<IUnixFileSystemEntry>> GetEntriesAsync(IUnixDirectoryEntry directoryEntry, CancellationToken cancellationToken) =>
                Task.FromResult<IReadOnlyList<IUnixFileSystemEntry>>(Array.Empty<IUnixFileSystemEntry>());

            public Task<IUnixFileSystemEntry> GetEntryByNameAsync(IUnixDirectoryEntry directoryEntry, string name, CancellationToken cancellationToken) =>
                Task.FromResult<IUnixFileSystemEntry>(new Entry(this, ((Entry)directoryEntry).Path + "/" + name));

            public Task<Stream> OpenReadAsync(IUnixFileEntry fileEntry, long startPosition, CancellationToken cancellationToken)
            {
                var path = ((Entry)fileEntry).Path;
                var answer = Answer(path);
                lock (_answers) _answers.Remove(path);
                return Task.FromResult<Stream>(new MemoryStream(answer, (int)startPosition, answer.Length - (int)startPosition));
            }

            public Task<IBackgroundTransfer> CreateAsync(IUnixDirectoryEntry targetDirectory, string fileName, Stream data, CancellationToken cancellationToken) =>
                StoreAsync(((Entry)targetDirectory).Path + "/" + fileName, data, cancellationToken);

            public Task<IBackgroundTransfer> ReplaceAsync(IUnixFileEntry fileEntry, Stream data, CancellationToken cancellationToken) =>
                StoreAsync(((Entry)fileEntry).Path, data, cancellationToken);

            private async Task<IBackgroundTransfer> StoreAsync(string path, Stream data, CancellationToken cancellationToken)
            {
                var buffer = new MemoryStream();
                await data.CopyToAsync(buffer, cancellationToken);
                _device.Store(path, buffer.ToArray());
                return null;
            }

            public Task<IBackgroundTransfer> AppendAsync(IUnixFileEntry fileEntry, long? startPosition, Stream data, CancellationToken cancellationToken) => throw new NotSupportedException();
            public Task<IUnixFileSystemEntry> MoveAsync(IUnixDirectoryEntry parent, IUnixFileSystemEntry source, IUnixDirectoryEntry target, string fileName, CancellationToken cancellationToken) => throw new NotSupportedException();
            /// <summary>A command can't be deleted; the client's delete before an upload is let pass.</summary>
            public Task UnlinkAsync(IUnixFileSystemEntry entry, CancellationToken cancellationToken) => Task.CompletedTask;
            public Task<IUnixDirectoryEntry> CreateDirectoryAsync(IUnixDirectoryEntry targetDirectory, string directoryName, CancellationToken cancellationToken) => throw new NotSupportedException();
            public Task<IUnixFileSystemEntry> SetMacTimeAsync(IUnixFileSystemEntry entry, DateTimeOffset? modify, DateTimeOffset? access, DateTimeOffset? create, CancellationToken cancellationToken) => Task.FromResult(entry);
        }
    }
}
