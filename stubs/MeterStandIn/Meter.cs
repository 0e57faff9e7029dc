// Stand-in for an energy-monitor LAN unit, a device these machines lack. It listens on 127.0.0.1 at the port
// given on its command line and answers the frames that EMLan sends (FF x5, '0' '0', command, response class,
// 2-byte length, data, BCC = XOR of bytes 5..10+len) from its own state: settings that writes change, a clock,
// and half-hourly energy that it meters itself from a fixed daily load curve. Nothing here is the unit's code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace MeterStandIn
{
    public class Meter
    {
        private const int None = 0xFEFE;

        private readonly TcpListener _listener;
        private readonly object _sync = new object();
        private readonly Dictionary<char, byte[]> _settings = new Dictionary<char, byte[]>();
        private readonly DateTime _firstSlot;
        private TimeSpan _clockOffset = TimeSpan.Zero;
        private DateTime _totalFrom;

        public Meter(int port)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            DateTime now = DateTime.Now;
            _firstSlot = new DateTime(now.Year, now.Month, 1).AddMonths(-28);
            _totalFrom = _firstSlot;

            var basic = new byte[16];
            Encoding.ASCII.GetBytes("EWM 1LN00.96").CopyTo(basic, 0);
            basic[12] = 1; basic[13] = 2; basic[14] = 5; basic[15] = 0xFE;
            _settings['1'] = basic;
            var demand = new byte[51];
            PutBE(demand, 0, 2, 1000);
            demand[2] = 1;
            for (int h = 0; h < 24; h++) PutBE(demand, 3 + 2 * h, 2, 1000);
            _settings['3'] = demand;
            var monthTargets = new byte[48];
            for (int m = 0; m < 12; m++) PutBE(monthTargets, 4 * m, 4, 5000);
            _settings['4'] = monthTargets;
            var workdays = new byte[12];
            for (int m = 0; m < 12; m++) workdays[m] = 22;
            _settings['5'] = workdays;
            _settings['6'] = new byte[] { 8, 22, 0, 0, 22, 24, 0, 8, 0, 0, 0, 0 };
            _settings['H'] = new byte[78];
            var prices = new byte[10];
            PutBE(prices, 0, 2, 2400); PutBE(prices, 2, 2, 2800); PutBE(prices, 4, 2, 1800); PutBE(prices, 8, 2, 555);
            _settings['I'] = prices;
            _settings['F'] = new byte[1];
        }

        /// <summary>The data last read or written for a settings command ('1','3','4','5','6','H','I','F').</summary>
        public byte[] this[char command]
        {
            get { lock (_sync) return (byte[])_settings[command].Clone(); }
        }

        /// <summary>A command the unit answers with the error reply 'G0' instead of its data, as on a read fault ('\0': none).</summary>
        public char Refuse { get; set; }

        public DateTime Now
        {
            get { lock (_sync) return DateTime.Now + _clockOffset; }
        }

        public void Start()
        {
            _listener.Start();
            new Thread(AcceptLoop) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            _listener.Stop();
        }

        /// <summary>Sends the demand alarm frame "G0" to the program's alarm listener and returns its answer.</summary>
        public static byte[] SendAlarm(int port, byte data)
        {
            using (var client = new TcpClient())
            {
                client.Connect(IPAddress.Loopback, port);
                client.ReceiveTimeout = 5000;
                NetworkStream stream = client.GetStream();
                byte[] frame = Frame('G', '0', new[] { data });
                stream.Write(frame, 0, frame.Length);
                return ReadFrame(stream);
            }
        }

        private void AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try { client = _listener.AcceptTcpClient(); }
                catch (SocketException) { return; }
                catch (ObjectDisposedException) { return; }
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            {
                NetworkStream stream = client.GetStream();
                try
                {
                    while (true)
                    {
                        byte[] request = ReadFrame(stream);
                        if (request == null) return;
                        byte[] reply = Answer(request);
                        stream.Write(reply, 0, reply.Length);
                    }
                }
                catch (IOException) { }
            }
        }

        /// <summary>Reads one frame, skipping stray bytes before its five 0xFF; null when the peer closes.</summary>
        private static byte[] ReadFrame(Stream stream)
        {
            int run = 0;
            while (run < 5)
            {
                int b = stream.ReadByte();
                if (b < 0) return null;
                run = b == 0xFF ? run + 1 : 0;
            }
            var head = new byte[11];
            for (int i = 0; i < 5; i++) head[i] = 0xFF;
            if (!ReadFully(stream, head, 5, 6)) return null;
            int len = head[9] * 256 + head[10];
            var frame = new byte[len + 12];
            head.CopyTo(frame, 0);
            return ReadFully(stream, frame, 11, len + 1) ? frame : null;
        }

        private static bool ReadFully(Stream stream, byte[] buffer, int offset, int count)
        {
            while (count > 0)
            {
                int n = stream.Read(buffer, offset, count);
                if (n <= 0) return false;
                offset += n;
                count -= n;
            }
            return true;
        }

        private static byte[] Frame(char command, char response, byte[] data)
        {
            var frame = new byte[data.Length + 12];
            for (int i = 0; i < 5; i++) frame[i] = 0xFF;
            frame[5] = 0x30; frame[6] = 0x30;
            frame[7] = (byte)command; frame[8] = (byte)response;
            frame[9] = (byte)(data.Length / 256); frame[10] = (byte)(data.Length % 256);
            data.CopyTo(frame, 11);
            frame[frame.Length - 1] = Bcc(frame, frame.Length - 1);
            return frame;
        }

        private static byte Bcc(byte[] frame, int end)
        {
            byte bcc = 0;
            for (int i = 5; i < end; i++) bcc ^= frame[i];
            return bcc;
        }

        private byte[] Answer(byte[] request)
        {
            char command = (char)request[7];
            int len = request.Length - 12;
            var data = new byte[len];
            Array.Copy(request, 11, data, 0, len);
            if (request[8] != 0x30 || Bcc(request, request.Length - 1) != request[request.Length - 1] || command == Refuse)
            {
                return Frame('G', '0', new byte[0]);
            }

            lock (_sync)
            {
                byte[] reply = len == 0 && command != 'E' ? Read(command) : Write(command, data);
                return reply == null ? Frame('G', '0', new byte[0]) : Frame(command, '1', reply);
            }
        }

        private byte[] Write(char command, byte[] data)
        {
            switch (command)
            {
                case '2':
                    _clockOffset = new DateTime(data[0] * 256 + data[1], data[2], data[3], data[4], data[5], data[6]) - DateTime.Now;
                    break;
                case 'D':   // a confirmed charge: acknowledged
                    break;
                case 'E':
                    _totalFrom = DateTime.Now + _clockOffset;
                    break;
                case '7': return HalfHourly(Date(data, 0, data[3]), data[4]);
                case '8': return Months(data, 4, (m, i, reply) => PutBE(reply, 4 * i, 4, MonthEnergy(m, 0)));
                case '9': return Months(data, 6, (m, i, reply) => { long t = Total(m.AddMonths(1)); PutBE(reply, 6 * i, 4, t % 100000000); PutBE(reply, 6 * i + 4, 2, t / 100000000); });
                case 'A': return Months(data, 12, (m, i, reply) => { for (int z = 0; z < 3; z++) PutBE(reply, 12 * i + 4 * z, 4, MonthEnergy(m, z + 1)); });
                default:
                    if (!_settings.ContainsKey(command) || _settings[command].Length > data.Length) return null;
                    Array.Resize(ref data, _settings[command].Length);
                    _settings[command] = data;
                    break;
            }
            return new byte[] { 0x06 };
        }

        private byte[] Read(char command)
        {
            DateTime now = DateTime.Now + _clockOffset;
            switch (command)
            {
                case '2':
                    var clock = new byte[7];
                    PutBE(clock, 0, 2, now.Year);
                    clock[2] = (byte)now.Month; clock[3] = (byte)now.Day;
                    clock[4] = (byte)now.Hour; clock[5] = (byte)now.Minute; clock[6] = (byte)now.Second;
                    return clock;
                case 'B': return Peaks(now);
                case 'C': return RealTime(now);
                default:
                    return _settings.ContainsKey(command) ? (byte[])_settings[command].Clone() : null;
            }
        }

        private static DateTime Date(byte[] data, int offset, int day)
        {
            return new DateTime(data[offset] * 256 + data[offset + 1], data[offset + 2], day);
        }

        /// <summary>Energy of the half hour starting at slot in 0.1 kWh, or None outside what was metered.</summary>
        public int Slot(DateTime slot)
        {
            if (slot < _firstSlot || slot.AddMinutes(30) > DateTime.Now + _clockOffset) return None;
            return slot.Hour >= 8 && slot.Hour < 20 ? 60 + slot.Day % 5 * 2 : 20 + slot.Minute / 30;
        }

        private byte[] HalfHourly(DateTime date, int days)
        {
            var reply = new byte[96 * days + 4];
            for (int i = 0; i < days; i++)
                for (int k = 0; k < 48; k++)
                    PutBE(reply, 96 * i + 2 * k, 2, Slot(date.AddDays(-i).AddMinutes(30 * k)));
            PutBE(reply, 96 * days, 2, date.Year);
            reply[96 * days + 2] = (byte)date.Month;
            reply[96 * days + 3] = (byte)date.Day;
            return reply;
        }

        /// <summary>Answers a monthly request (year, month, count): count records of size bytes, newest first, then year and month.</summary>
        private byte[] Months(byte[] request, int size, Action<DateTime, int, byte[]> put)
        {
            DateTime month = Date(request, 0, 1);
            int count = request[3];
            var reply = new byte[size * count + 3];
            for (int i = 0; i < count; i++) put(month.AddMonths(-i), i, reply);
            PutBE(reply, size * count, 2, month.Year);
            reply[size * count + 2] = (byte)month.Month;
            return reply;
        }

        /// <summary>A month's energy in 0.1 kWh, in all (zone 0) or in time zone A, B or C (1..3).</summary>
        private long MonthEnergy(DateTime month, int zone)
        {
            long sum = 0;
            for (DateTime t = month; t < month.AddMonths(1); t = t.AddMinutes(30))
            {
                int e = Slot(t);
                if (e != None && (zone == 0 || InZone(zone - 1, t.Hour))) sum += e;
            }
            return sum;
        }

        private bool InZone(int zone, int hour)
        {
            byte[] z = _settings['6'];
            return (z[4 * zone] <= hour && hour < z[4 * zone + 1]) || (z[4 * zone + 2] <= hour && hour < z[4 * zone + 3]);
        }

        /// <summary>The integrated energy in 0.1 kWh metered since the last reset, up to until.</summary>
        private long Total(DateTime until)
        {
            long sum = 0;
            for (DateTime t = _totalFrom.Date; t < until; t = t.AddMinutes(30))
            {
                int e = Slot(t);
                if (e == None) { if (t > _firstSlot) break; continue; }
                if (t >= _totalFrom) sum += e;
            }
            return sum;
        }

        /// <summary>Instantaneous peak, then the demand peak (0.1 kW, end of its half hour) of this month and the 12 before it.</summary>
        private byte[] Peaks(DateTime now)
        {
            var reply = new byte[112];
            DateTime month = new DateTime(now.Year, now.Month, 1);
            for (int i = 0; i < 13; i++)
            {
                int best = -1;
                DateTime at = month;
                DateTime m = month.AddMonths(-i);
                for (DateTime t = m; t < m.AddMonths(1); t = t.AddMinutes(30))
                {
                    int e = Slot(t);
                    if (e != None && e > best) { best = e; at = t.AddMinutes(30); }
                }
                if (best < 0) continue;
                PutPeak(reply, 8 + 8 * i, best * 2, at);
                if (i == 0) PutPeak(reply, 0, best * 2, at);
            }
            return reply;
        }

        /// <summary>Writes value and time; a half hour ending at midnight is reported as 24:00 of its own day.</summary>
        private static void PutPeak(byte[] reply, int offset, int value, DateTime at)
        {
            bool midnight = at.TimeOfDay == TimeSpan.Zero;
            DateTime day = midnight ? at.AddDays(-1) : at;
            PutBE(reply, offset, 2, value);
            PutBE(reply, offset + 2, 2, day.Year);
            reply[offset + 4] = (byte)day.Month;
            reply[offset + 5] = (byte)day.Day;
            reply[offset + 6] = (byte)(midnight ? 24 : at.Hour);
            reply[offset + 7] = (byte)at.Minute;
        }

        private byte[] RealTime(DateTime now)
        {
            var reply = new byte[19];
            DateTime slot = now.Date.AddMinutes(now.Hour * 60 + now.Minute / 30 * 30);
            int last = Slot(slot.AddMinutes(-30));
            int rate = slot.Hour >= 8 && slot.Hour < 20 ? 60 + slot.Day % 5 * 2 : 20 + slot.Minute / 30;
            double part = (now - slot).TotalMinutes / 30;
            int demand = (int)(rate * 2 * part);
            PutBE(reply, 0, 2, rate * 2);
            PutBE(reply, 2, 2, demand);
            PutBE(reply, 4, 2, rate * 2);
            PutBE(reply, 6, 2, last == None ? 0 : last);
            PutBE(reply, 8, 4, MonthEnergy(new DateTime(now.Year, now.Month, 1), 0));
            long total = Total(now);
            PutBE(reply, 12, 4, total % 100000000);
            PutBE(reply, 16, 2, total / 100000000);
            reply[18] = (byte)(rate * 2 > GetBE(_settings['3'], 0, 2) ? 1 : 0);
            return reply;
        }

        private static void PutBE(byte[] buffer, int offset, int size, long value)
        {
            for (int i = size - 1; i >= 0; i--, value >>= 8) buffer[offset + i] = (byte)value;
        }

        private static long GetBE(byte[] buffer, int offset, int size)
        {
            long value = 0;
            for (int i = 0; i < size; i++) value = value * 256 + buffer[offset + i];
            return value;
        }
    }
}
