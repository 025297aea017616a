using System.Text.Json;

namespace Dratara.Infrastructure.Device.RVOS.Communication.EventObserver.Listener
{
    /// <summary>
    /// Obsahuje informácie celkovom stave bufferu.
    /// </summary>
    public class EventNotificationMessage
    {
        /// <summary>
        /// The values are set only by parsing and never change afterwards.
        /// </summary>
        private int _head;
        private int _tail;
        private int _size;
        private int _max;
        private int _entriesPerFile;
        private int _index;

        /// <summary>
        /// Obsahuje aktuálnu hlavu buffera
        /// </summary>
        public int Head => _head;

        /// <summary>
        /// Obsahuje aktuálny chvost buffera
        /// </summary>
        public int Tail => _tail;

        /// <summary>
        /// Priebežná veľkosť 
        /// </summary>
        public int EventSize => _size;

        /// <summary>
        /// Maximálny počet udalostí na absolútnom indexe, vrátane zarovnania
        /// </summary>
        public int MaxEvents => _max;

        /// <summary>
        /// Počet udalostí v jednom log súbore
        /// </summary>
        public int EventEntriesPerFile => _entriesPerFile;

        /// <summary>
        /// Relatívny index, cyklické pole relative_index ∈<0;maximum events>
        /// </summary>
        public int Index => _index;

        /// <summary>
        /// Obsahuje aktuálnu hlavu buffera s aktuálnym relatívnym indexom buffera.
        /// Hlavným účelom je definovať, ktoré eventy sú nové
        /// (ktoré sú nenačítané) a ktoré sú staré (už načítané)
        /// </summary>
        public int RelativeIndex => _head + (_index * _max);

        /// <summary>
        /// Reads the six required integer properties. A missing property throws
        /// KeyNotFoundException, and a non-integer value throws InvalidOperationException or
        /// FormatException.
        /// </summary>
        private void EventNotificationMessageParse(JsonDocument document)
        {
            JsonElement root = document.RootElement;
            _head = root.GetProperty("head").GetInt32();
            _tail = root.GetProperty("tail").GetInt32();
            _size = root.GetProperty("size").GetInt32();
            _max = root.GetProperty("max").GetInt32();
            _entriesPerFile = root.GetProperty("entries_per_file").GetInt32();
            _index = root.GetProperty("index").GetInt32();
        }

        public EventNotificationMessage(JsonDocument document)
        {
            EventNotificationMessageParse(document);
        }

        /// <summary>
        /// Parsing throws JsonException on malformed bytes. The listener catches and logs that
        /// exception.
        /// </summary>
        public EventNotificationMessage(byte[] receivedBytes)
        {
            using (JsonDocument document = JsonDocument.Parse(receivedBytes))
            {
                EventNotificationMessageParse(document);
            }
        }
        public override string ToString()
        {
            return $"Head: {_head} Tail: {_tail} Size: {_size} Max: {_max} EntriesPerFile: {_entriesPerFile} Index: {_index}";
        }
    }
}
