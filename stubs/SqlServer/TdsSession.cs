// Stand-in for SQL Server (see Program.cs): one client connection speaking TDS 7.4 as SqlClient
// does: pre-login without encryption, login, SQL batches, RPC calls of stored procedures and of
// sp_executesql, result sets, return status, row counts, and errors as TDS error tokens.
using System.Buffers.Binary;
using System.Net.Sockets;
using System.Numerics;
using System.Text;

namespace SqlServerStandIn;

sealed class TdsSession(TcpClient client, Database database)
{
    private const int PacketSize = 4096;
    private static readonly byte[] Collation = [0x09, 0x04, 0xD0, 0x00, 0x34]; // SQL_Latin1_General_CP1_CI_AS
    private static readonly DateTime BaseDate = new(1900, 1, 1);
    private readonly NetworkStream stream = client.GetStream();
    private readonly MemoryStream output = new();
    private byte[] input;
    private int position;

    public void Run()
    {
        using (client)
        {
            try
            {
                while (ReadMessage() is int type and >= 0)
                {
                    switch (type)
                    {
                        case 0x12: PreLogin(); break;
                        case 0x10: Login(); break;
                        case 0x01: Batch(); break;
                        case 0x03: Rpc(); break;
                        case 0x06: Done(0xFD, 0x20, 0, 0); break; // attention: nothing is left running
                        default: throw new NotSupportedException("TDS message type " + type);
                    }
                    Send(0x04);
                }
            }
            catch (Exception e)
            {
                if (e is not IOException) Console.Error.WriteLine(e.Message);
            }
        }
    }

    /// <summary>Reads packets up to the end of a message; -1 when the client has gone.</summary>
    private int ReadMessage()
    {
        var message = new MemoryStream();
        var header = new byte[8];
        do
        {
            if (!ReadExactly(header)) return -1;
            var body = new byte[BinaryPrimitives.ReadUInt16BigEndian(header.AsSpan(2)) - 8];
            if (!ReadExactly(body)) return -1;
            message.Write(body);
        }
        while ((header[1] & 0x01) == 0);
        input = message.ToArray();
        position = 0;
        return header[0];
    }

    private bool ReadExactly(byte[] buffer)
    {
        try
        {
            stream.ReadExactly(buffer);
            return true;
        }
        catch (EndOfStreamException)
        {
            return false;
        }
    }

    private void Send(byte type)
    {
        byte[] data = output.ToArray();
        output.SetLength(0);
        byte packetId = 1;
        for (int offset = 0; offset < data.Length || offset == 0; offset += PacketSize - 8)
        {
            int length = Math.Min(PacketSize - 8, data.Length - offset);
            bool last = offset + length >= data.Length;
            stream.Write([type, (byte)(last ? 1 : 0), (byte)((length + 8) >> 8), (byte)(length + 8), 0, 1, packetId++, 0]);
            stream.Write(data, offset, length);
            if (last) break;
        }
    }

    private void PreLogin()
    {
        // VERSION 16.0, ENCRYPTION not supported, INSTOPT ok, MARS off.
        WriteBytes([0x00, 0, 21, 0, 6, 0x01, 0, 27, 0, 1, 0x02, 0, 28, 0, 1, 0x04, 0, 29, 0, 1, 0xFF,
                    16, 0, 0, 0, 0, 0, 0x02, 0x00, 0x00]);
    }

    /// <summary>
    /// Login never reads the user name or password in the login packet, so any credentials succeed
    /// here, where SQL Server rejects unknown ones.
    /// </summary>
    private void Login()
    {
        uint version = BitConverter.ToUInt32(input, 4);
        // The current database is always reported as master, whatever database the login names,
        // where SQL Server reports the database the session actually uses.
        EnvChange(1, Text("master"), Text("master"));
        EnvChange(7, [5, .. Collation], [0]);
        EnvChange(4, Text(PacketSize.ToString()), Text(PacketSize.ToString()));
        byte[] name = Text("SQL Server stand-in");
        WriteByte(0xAD);
        WriteUInt16((ushort)(1 + 4 + name.Length + 4));
        WriteByte(1);
        WriteBytes(BitConverter.GetBytes(BinaryPrimitives.ReverseEndianness(version)));
        WriteBytes(name);
        WriteBytes([16, 0, 0, 0]);
        Done(0xFD, 0, 0, 0);
    }

    private void EnvChange(byte type, byte[] newValue, byte[] oldValue)
    {
        WriteByte(0xE3);
        WriteUInt16((ushort)(1 + newValue.Length + oldValue.Length));
        WriteByte(type);
        WriteBytes(newValue);
        WriteBytes(oldValue);
    }

    private void Batch()
    {
        SkipAllHeaders();
        string sql = Encoding.Unicode.GetString(input, position, input.Length - position);
        Respond(false, () => (database.ExecuteBatch(sql, [], out int affected), affected));
    }

    private void Rpc()
    {
        SkipAllHeaders();
        ushort nameLength = ReadUInt16();
        // Only procedure ID 10 is known. Any other ID gives an empty name, which ExecuteProcedure
        // then fails to find (error 2812), where SQL Server runs the system procedure with that
        // ID.
        string name = nameLength == 0xFFFF ? (ReadUInt16() == 10 ? "sp_executesql" : "") : ReadUnicode(nameLength * 2);
        position += 2; // option flags
        var arguments = new List<(string Name, object Value)>();
        while (position < input.Length && input[position] != 0xFF && input[position] != 0x80)
        {
            string parameter = ReadUnicode(input[position++] * 2);
            position++; // status flags
            arguments.Add((parameter, ReadValue()));
        }
        Respond(true, () =>
        {
            int affected;
            List<Result> results = name.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase)
                ? database.ExecuteBatch((string)arguments[0].Value, arguments.Skip(2).ToList(), out affected)
                : database.ExecuteProcedure(name, arguments, out affected);
            return (results, affected);
        });
    }

    private void Respond(bool isProcedure, Func<(List<Result> Results, int Affected)> execute)
    {
        byte done = isProcedure ? (byte)0xFE : (byte)0xFD;
        try
        {
            var (results, affected) = execute();
            foreach (Result result in results)
            {
                WriteResult(result);
                Done(isProcedure ? (byte)0xFF : (byte)0xFD, 0x11, 0xC1, result.Rows.Count);
            }
            if (isProcedure)
            {
                // The return status is always 0, where SQL Server sends the value the procedure
                // returned.
                WriteByte(0x79);
                WriteBytes(BitConverter.GetBytes(0));
            }
            Done(done, 0x10, 0, affected);
        }
        catch (Exception e) when (e is SqlError or Microsoft.Data.Sqlite.SqliteException)
        {
            byte[] message = Encoding.Unicode.GetBytes(e.Message);
            byte[] server = Text("stand-in");
            WriteByte(0xAA);
            WriteUInt16((ushort)(4 + 1 + 1 + 2 + message.Length + server.Length + 1 + 4));
            WriteBytes(BitConverter.GetBytes(e is SqlError error ? error.Number : 50000));
            WriteBytes([1, 16]);
            WriteUInt16((ushort)(message.Length / 2));
            WriteBytes(message);
            WriteBytes(server);
            WriteByte(0);
            WriteBytes(BitConverter.GetBytes(1));
            Done(done, 0x02, 0, 0);
        }
    }

    private void WriteResult(Result result)
    {
        WriteByte(0x81);
        WriteUInt16((ushort)result.Columns.Length);
        foreach (Column column in result.Columns)
        {
            WriteBytes([0, 0, 0, 0, 0x01, 0x00]); // user type, flags: nullable
            // Only these five column types are described. Any other, such as bit or decimal, goes
            // out as nvarchar(max), and every column is flagged nullable, where SQL Server sends
            // each column's declared type and nullability.
            WriteBytes(column.Type switch
            {
                ColumnType.Int => [0x26, 4],
                ColumnType.BigInt => [0x26, 8],
                ColumnType.Float => [0x6D, 8],
                ColumnType.Money => [0x6E, 8],
                ColumnType.DateTime => [0x6F, 8],
                _ => [0xE7, 0xFF, 0xFF, .. Collation],
            });
            WriteBytes(Text(column.Name));
        }
        foreach (object[] row in result.Rows)
        {
            WriteByte(0xD1);
            for (int i = 0; i < row.Length; i++)
            {
                WriteValue(result.Columns[i].Type, row[i]);
            }
        }
    }

    private void WriteValue(ColumnType type, object value)
    {
        var invariant = System.Globalization.CultureInfo.InvariantCulture;
        if (value == DBNull.Value)
        {
            WriteBytes(type == ColumnType.NVarChar ? BitConverter.GetBytes(ulong.MaxValue) : [0]);
            return;
        }
        switch (type)
        {
            case ColumnType.Int:
                WriteByte(4);
                WriteBytes(BitConverter.GetBytes(Convert.ToInt32(value)));
                break;
            case ColumnType.BigInt:
                WriteByte(8);
                WriteBytes(BitConverter.GetBytes(Convert.ToInt64(value)));
                break;
            case ColumnType.Float:
                WriteByte(8);
                WriteBytes(BitConverter.GetBytes(Convert.ToDouble(value)));
                break;
            case ColumnType.Money:
                long money = (long)Math.Round(Convert.ToDecimal(value, invariant) * 10000);
                WriteByte(8);
                WriteBytes(BitConverter.GetBytes((int)(money >> 32)));
                WriteBytes(BitConverter.GetBytes((int)money));
                break;
            case ColumnType.DateTime:
                DateTime date = Convert.ToDateTime(value, invariant);
                int days = (date.Date - BaseDate).Days;
                WriteByte(8);
                WriteBytes(BitConverter.GetBytes(days));
                WriteBytes(BitConverter.GetBytes((uint)Math.Round(date.TimeOfDay.TotalMilliseconds * 0.3)));
                break;
            default:
                byte[] text = Encoding.Unicode.GetBytes(Convert.ToString(value, invariant));
                WriteBytes(BitConverter.GetBytes((ulong)text.Length));
                if (text.Length > 0)
                {
                    WriteBytes(BitConverter.GetBytes(text.Length));
                    WriteBytes(text);
                }
                WriteBytes(BitConverter.GetBytes(0));
                break;
        }
    }

    /// <summary>A parameter's TYPE_INFO and value, for the types SqlClient sends.</summary>
    private object ReadValue()
    {
        byte type = input[position++];
        switch (type)
        {
            case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F: // INTN, BITN, FLTN, MONEYN, DATETIMN
            {
                position++;
                int length = input[position++];
                var value = input.AsSpan(position, length);
                position += length;
                if (length == 0) return null;
                return (type, length) switch
                {
                    (0x26, 1) or (0x68, 1) => (object)(int)value[0],
                    (0x26, 2) => (int)BitConverter.ToInt16(value),
                    (0x26, 4) => BitConverter.ToInt32(value),
                    (0x26, _) => BitConverter.ToInt64(value),
                    (0x6D, 4) => (double)BitConverter.ToSingle(value),
                    (0x6D, _) => BitConverter.ToDouble(value),
                    (0x6E, 4) => BitConverter.ToInt32(value) / 10000m,
                    (0x6E, _) => (((long)BitConverter.ToInt32(value) << 32) | BitConverter.ToUInt32(value[4..])) / 10000m,
                    (_, 4) => BaseDate.AddDays(BitConverter.ToUInt16(value)).AddMinutes(BitConverter.ToUInt16(value[2..])),
                    _ => BaseDate.AddDays(BitConverter.ToInt32(value)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(value[4..]) / 0.3)),
                };
            }
            case 0x6A: case 0x6C: // DECIMALN, NUMERICN
            {
                position += 2;
                int scale = input[position++];
                int length = input[position++];
                if (length == 0) return null;
                var magnitude = new BigInteger(input.AsSpan(position + 1, length - 1), isUnsigned: true);
                decimal number = (decimal)magnitude / (decimal)Math.Pow(10, scale) * (input[position] == 1 ? 1 : -1);
                position += length;
                return number;
            }
            case 0xE7: case 0xEF: case 0xA7: case 0xAF: // NVARCHAR, NCHAR, VARCHAR, CHAR
            {
                ushort maxLength = ReadUInt16();
                position += 5;
                if (maxLength == 0xFFFF) return ReadPlp(type);
                ushort length = ReadUInt16();
                return length == 0xFFFF ? null : Decode(type, length);
            }
            case 0x63: case 0x23: // NTEXT, TEXT
            {
                position += 4 + 5;
                int length = BitConverter.ToInt32(input, position);
                position += 4;
                return length < 0 ? null : Decode(type, length);
            }
            default:
                // Other parameter types, such as uniqueidentifier, datetime2 or varbinary, throw
                // past Respond into Run and close the connection, where SQL Server accepts them.
                throw new NotSupportedException("TDS parameter type " + type);
        }
    }

    private string ReadPlp(byte type)
    {
        ulong total = BitConverter.ToUInt64(input, position);
        position += 8;
        if (total == ulong.MaxValue) return null;
        var text = new StringBuilder();
        for (int chunk; (chunk = BitConverter.ToInt32(input, position)) > 0;)
        {
            position += 4;
            text.Append(Decode(type, chunk));
        }
        position += 4;
        return text.ToString();
    }

    private string Decode(byte type, int length)
    {
        string text = (type is 0xE7 or 0xEF or 0x63 ? Encoding.Unicode : Encoding.Latin1).GetString(input, position, length);
        position += length;
        return text;
    }

    private void SkipAllHeaders()
    {
        position = BitConverter.ToInt32(input, 0);
    }

    private ushort ReadUInt16()
    {
        position += 2;
        return BitConverter.ToUInt16(input, position - 2);
    }

    private string ReadUnicode(int byteCount)
    {
        position += byteCount;
        return Encoding.Unicode.GetString(input, position - byteCount, byteCount);
    }

    private void Done(byte token, ushort status, ushort command, long count)
    {
        WriteByte(token);
        WriteUInt16(status);
        WriteUInt16(command);
        WriteBytes(BitConverter.GetBytes(count));
    }

    /// <summary>B_VARCHAR: a length in characters, then UTF-16.</summary>
    private static byte[] Text(string value)
    {
        return [(byte)value.Length, .. Encoding.Unicode.GetBytes(value)];
    }

    private void WriteByte(byte value) => output.WriteByte(value);

    private void WriteUInt16(ushort value) => output.Write(BitConverter.GetBytes(value));

    private void WriteBytes(ReadOnlySpan<byte> bytes) => output.Write(bytes);
}
