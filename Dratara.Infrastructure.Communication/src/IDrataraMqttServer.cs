using System;
using System.Threading.Tasks;
using MQTTnet.Server;

namespace Dratara.Infrastructure.Communication.Mqtt.Server
{
    /// <summary>
    /// Being IDisposable, an implementation should be disposed by its holder once the server is no
    /// longer needed; both overloads return the started MqttServer.
    /// </summary>
    public interface IDrataraMqttServer : IDisposable
    {
        /// <summary>
        /// Запуск сервера с настройками по умолчанию.
        /// Проверка подключения подтверждается автоматически.
        /// Проверка на дубликат <see cref="_server"/> занчения проводится автоматически.
        /// </summary>
        Task<MqttServer> StartServerAsync();


        /// <summary>
        /// Запуск сервера с пользовательскими настройками.
        /// Проверка подключения подтверждается автоматически.
        /// Проверка на дубликат <see cref="_server"/> занчения проводится автоматически.
        /// </summary>
        Task<MqttServer> StartServerAsync(MqttServerOptionsBuilder optionsBuilder);
    }
}
