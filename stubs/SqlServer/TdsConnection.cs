// SQL Server stand-in: one client connection ([MS-TDS] 2.2): packets, PRELOGIN, LOGIN7, SQL batches,
// RPC (sp_executesql and stored procedures), transaction manager requests and attention.
using System.Net.Sockets;
using System.Text;

namespace SqlServerStandIn;

sealed class TdsConnection
{
    const byte PRELOGIN = 18, LOGIN7 = 16, SQLBATCH = 1, RPC = 3, ATTENTION = 6, TRANSACTION = 14, REPLY = 4;
    const byte STATUS_EOM = 0x01, STATUS_RESET = 0x08, STATUS_RESET_SKIPTRAN = 0x10;
    const ushort CMD_SELECT = 0xC1, CMD_ROWS = 0xC5;
    static readonly byte[] None = Array.Empty<byte>();

    readonly TcpClient client;
    readonly ISqlEngine engine;
    readonly ushort spid;
    Stream stream;
    int packetSize = 4096;
    byte packetId;
    ISqlSession session;
    string loginDatabase;
    long transactionDescriptor, lastDescriptor;

    public TdsConnection(TcpClient client, ISqlEngine engine, ushort spid)
    {
        this.client = client; this.engine = engine; this.spid = spid;
    }

    public void Run()
    {
        try
        {
            stream = client.GetStream();
            while (true)
            {
                var (type, status, data) = ReadMessage();
                if (data == null) break;
                var q = new TdsRequest(data);
                var r = new TdsResponse();
                switch (type)
                {
                    case PRELOGIN: PreLogin(r); Send(r); continue;
                    case LOGIN7: if (!Login(q, r)) return; continue;
                    case ATTENTION: r.Done(Tds.TOKEN_DONE, Tds.DONE_ATTN, 0, 0); Send(r); continue;
                }
                if (session == null) return; // no login
                if ((status & (STATUS_RESET | STATUS_RESET_SKIPTRAN)) != 0) Reset(r, (status & STATUS_RESET_SKIPTRAN) != 0);
                int mark = r.Length;
                try
                {
                    switch (type)
                    {
                        case SQLBATCH: Batch(q, r); break;
                        case RPC: Rpc(q, r); break;
                        case TRANSACTION: Transaction(q, r); break;
                        default: throw new NotSupportedException($"TDS message type {type} is not supported");
                    }
                }
                catch (Exception e) when (e is not IOException)
                {
                    r.Truncate(mark);
                    r.Error(Error(e), null);
                    r.Done(Tds.TOKEN_DONE, Tds.DONE_ERROR, 0, 0);
                }
                Send(r);
            }
        }
        catch (Exception e) when (e is IOException or SocketException or ObjectDisposedException) { }
        catch (Exception e) { Console.Error.WriteLine($"connection {spid}: {e}"); }
        finally
        {
            CloseSession();
            client.Dispose();
        }
    }

    // ---- packets ----

    (byte type, byte status, byte[] data) ReadMessage()
    {
        var header = new byte[8];
        var body = new MemoryStream();
        byte type = 0, status = 0;
        bool first = true;
        while (true)
        {
            if (!ReadFull(header)) return (0, 0, null);
            int len = header[2] << 8 | header[3];
            if (len < 8) throw new InvalidDataException("bad packet length");
            var chunk = new byte[len - 8];
            if (!ReadFull(chunk)) return (0, 0, null);
            if (header[0] == ATTENTION && !first) { body.SetLength(0); first = true; }
            if (first) { type = header[0]; status = header[1]; first = false; }
            body.Write(chunk);
            if ((header[1] & STATUS_EOM) != 0) return (type, status, body.ToArray());
        }
    }

    bool ReadFull(byte[] buf)
    {
        int got = 0;
        while (got < buf.Length)
        {
            int n = stream.Read(buf, got, buf.Length - got);
            if (n <= 0) return false;
            got += n;
        }
        return true;
    }

    /// <summary>Sends a response as packets of the negotiated size, EOM on the last one.</summary>
    void Send(TdsResponse r)
    {
        byte[] data = r.ToArray();
        int max = packetSize - 8, off = 0;
        var packet = new byte[packetSize];
        do
        {
            int n = Math.Min(max, data.Length - off);
            bool last = off + n >= data.Length;
            packet[0] = REPLY; packet[1] = last ? STATUS_EOM : (byte)0;
            packet[2] = (byte)((n + 8) >> 8); packet[3] = (byte)(n + 8);
            packet[4] = (byte)(spid >> 8); packet[5] = (byte)spid;
            packet[6] = ++packetId; packet[7] = 0;
            Array.Copy(data, off, packet, 8, n);
            stream.Write(packet, 0, n + 8);
            off += n;
        } while (off < data.Length);
        stream.Flush();
    }

    // ---- login ----

    void PreLogin(TdsResponse r)
    {
        // options: VERSION 15.0.2000, ENCRYPTION = NOT_SUP, INSTOPT = 0, THREADID (empty), MARS = off
        var options = new (byte token, byte[] value)[]
        {
            (0, new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }), (1, new byte[] { 2 }), (2, new byte[] { 0 }), (3, None), (4, new byte[] { 0 })
        };
        int offset = options.Length * 5 + 1;
        foreach (var (token, value) in options)
        {
            r.Byte(token); r.Byte(offset >> 8); r.Byte(offset); r.Byte(value.Length >> 8); r.Byte(value.Length);
            offset += value.Length;
        }
        r.Byte(0xFF);
        foreach (var (_, value) in options) r.Bytes(value);
    }

    bool Login(TdsRequest q, TdsResponse r)
    {
        byte[] d = q.Data;
        uint version = BitConverter.ToUInt32(d, 4);
        int requested = BitConverter.ToInt32(d, 8);
        int dbOffset = BitConverter.ToUInt16(d, 68), dbLength = BitConverter.ToUInt16(d, 70);
        string database = Encoding.Unicode.GetString(d, dbOffset, dbLength * 2);
        try
        {
            CloseSession();
            session = engine.OpenSession();
            if (database.Length > 0) session.Database = database;
            loginDatabase = session.Database;
        }
        catch (Exception e)
        {
            var err = Error(e); err.Number = 4060; err.Class = 20;
            r.Error(err, null);
            r.Done(Tds.TOKEN_DONE, Tds.DONE_ERROR, 0, 0);
            Send(r);
            return false;
        }
        int size = requested >= 512 && requested <= 32767 ? requested : 4096;
        r.EnvChange(1, loginDatabase, "master");
        r.EnvChangeBytes(7, Tds.Collation, None);
        r.EnvChange(2, "us_english", "");
        r.LoginAck((version >> 24) >= 0x74 ? 0x74000004u : version);
        r.EnvChange(4, size.ToString(), packetSize.ToString());
        r.Done(Tds.TOKEN_DONE, 0, 0, 0);
        Send(r);
        packetSize = size;
        return true;
    }

    /// <summary>The client's pool reuses the connection: a fresh session on the login database.</summary>
    void Reset(TdsResponse r, bool keepTransaction)
    {
        if (keepTransaction && session.InTransaction) session.Database = loginDatabase;
        else
        {
            bool hadTransaction = session.InTransaction;
            CloseSession();
            session = engine.OpenSession();
            session.Database = loginDatabase;
            if (hadTransaction) Ended(r, 10);
        }
        r.EnvChangeBytes(18, None, None);
    }

    void CloseSession()
    {
        if (session == null) return;
        try { if (session.InTransaction) session.RollbackTransaction(); } catch (Exception) { }
        try { session.Dispose(); } catch (Exception) { }
        session = null;
    }

    // ---- requests ----

    void Batch(TdsRequest q, TdsResponse r)
    {
        q.SkipAllHeaders();
        string sql = Encoding.Unicode.GetString(q.Data, q.Pos, q.Data.Length - q.Pos);
        var res = Execute(r, () => session.ExecuteBatch(sql, new List<Parameter>()));
        Items(r, res, Tds.TOKEN_DONE, false, null);
    }

    void Rpc(TdsRequest q, TdsResponse r)
    {
        q.SkipAllHeaders();
        while (q.More)
        {
            int nameLength = q.UShort();
            string name = nameLength == 0xFFFF ? ProcId(q.UShort()) : q.Unicode(nameLength);
            q.UShort(); // option flags
            var ps = new List<Parameter>();
            while (q.More && q.Data[q.Pos] is not (0xFF or 0xFE)) ps.Add(q.Param().p);
            if (q.More) q.Byte(); // batch separator: another RPC follows
            CallRpc(r, name, ps, q.More);
        }
    }

    static string ProcId(int id) => id == 10 ? "sp_executesql"
        : throw new NotSupportedException($"RPC procedure id {id} is not supported (only sp_executesql)");

    void CallRpc(TdsResponse r, string name, List<Parameter> ps, bool moreAfter)
    {
        string bare = name.Split('.')[^1].Trim('[', ']', ' ');
        ExecResult res;
        List<Parameter> passed;
        if (bare.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
        {
            if (ps.Count == 0) throw new ArgumentException("sp_executesql: the statement is missing");
            string sql = Convert.ToString(ps[0].Value) ?? "";
            passed = ps.Skip(2).ToList();
            if (ps.Count > 1 && passed.Any(p => p.Name.Length == 0))
            {
                var declared = DeclaredNames(Convert.ToString(ps[1].Value) ?? "");
                for (int i = 0; i < passed.Count && i < declared.Count; i++)
                    if (passed[i].Name.Length == 0) passed[i].Name = declared[i];
            }
            res = Execute(r, () => session.ExecuteBatch(sql, passed));
        }
        else
        {
            passed = ps;
            res = Execute(r, () => session.ExecuteProcedure(name, ps));
        }
        bool error = Items(r, res, Tds.TOKEN_DONEINPROC, true, bare);
        if (!error)
        {
            r.ReturnStatus(res.ReturnStatus ?? 0);
            for (int i = 0; i < ps.Count; i++)
            {
                var p = ps[i];
                if (!p.IsOutput) continue;
                object v = res.OutputValues.TryGetValue(p.Name, out var o) ? o : p.Value;
                r.ReturnValue(i, p.Name, WireType.Of(p), v);
            }
        }
        r.Done(Tds.TOKEN_DONEPROC, (ushort)((error ? Tds.DONE_ERROR : 0) | (moreAfter ? Tds.DONE_MORE : 0)), 0, 0);
    }

    /// <summary>The parameter names of an sp_executesql declaration list ("@a int, @b decimal(9,2) OUTPUT").</summary>
    static List<string> DeclaredNames(string decl)
    {
        var names = new List<string>();
        int depth = 0, start = 0;
        for (int i = 0; i <= decl.Length; i++)
        {
            char c = i < decl.Length ? decl[i] : ',';
            if (c == '(') depth++;
            else if (c == ')') depth--;
            else if (c == ',' && depth == 0)
            {
                var part = decl[start..i].Trim();
                if (part.Length > 0) names.Add(part.Split((char[])null, 2, StringSplitOptions.RemoveEmptyEntries)[0]);
                start = i + 1;
            }
        }
        return names;
    }

    void Transaction(TdsRequest q, TdsResponse r)
    {
        q.SkipAllHeaders();
        int request = q.UShort();
        switch (request)
        {
            case 0: break; // TM_GET_DTC_ADDRESS: no DTC here, nothing to return
            case 5: // TM_BEGIN_XACT: isolation level, name
                q.Byte(); q.BVarChar();
                session.BeginTransaction();
                Began(r);
                break;
            case 7: // TM_COMMIT_XACT
            case 8: // TM_ROLLBACK_XACT: name, flags (fBeginXact: then isolation level and name)
                {
                    q.BVarChar();
                    int flags = q.More ? q.Byte() : 0;
                    if (request == 7) session.CommitTransaction(); else session.RollbackTransaction();
                    Ended(r, request == 7 ? (byte)9 : (byte)10);
                    if ((flags & 1) != 0)
                    {
                        q.Byte(); q.BVarChar();
                        session.BeginTransaction();
                        Began(r);
                    }
                    break;
                }
            default: throw new NotSupportedException($"transaction manager request {request} is not supported");
        }
        r.Done(Tds.TOKEN_DONE, 0, 0, 0);
    }

    void Began(TdsResponse r)
    {
        transactionDescriptor = ++lastDescriptor;
        r.EnvChangeBytes(8, BitConverter.GetBytes(transactionDescriptor), None);
    }

    void Ended(TdsResponse r, byte type)
    {
        r.EnvChangeBytes(type, None, BitConverter.GetBytes(transactionDescriptor));
        transactionDescriptor = 0;
    }

    /// <summary>Runs a batch or a procedure; tells the client when its transaction or database changed.</summary>
    ExecResult Execute(TdsResponse r, Func<ExecResult> run)
    {
        bool wasInTransaction = session.InTransaction;
        string database = session.Database;
        ExecResult res;
        try { res = run() ?? new ExecResult(); }
        catch (Exception e) when (e is not IOException)
        {
            res = new ExecResult();
            res.Items.Add(Error(e));
        }
        if (!wasInTransaction && session.InTransaction) Began(r);
        else if (wasInTransaction && !session.InTransaction) Ended(r, 10);
        if (!string.Equals(database, session.Database, StringComparison.Ordinal)) r.EnvChange(1, session.Database, database);
        return res;
    }

    /// <summary>Result sets, row counts and errors, each closed by a DONE (or DONEINPROC). True when one was an error.</summary>
    static bool Items(TdsResponse r, ExecResult res, byte doneToken, bool moreAfter, string proc)
    {
        bool error = false;
        var items = res.Items;
        for (int i = 0; i < items.Count; i++)
        {
            ushort more = i < items.Count - 1 || moreAfter ? Tds.DONE_MORE : (ushort)0;
            switch (items[i])
            {
                case ResultSet rs when rs.Columns.Count == 0:
                    r.Done(doneToken, more, 0, 0);
                    break;
                case ResultSet rs:
                    int at = r.Length;
                    try
                    {
                        r.Rows(rs);
                        r.Done(doneToken, (ushort)(more | Tds.DONE_COUNT), CMD_SELECT, rs.Rows.Count);
                    }
                    catch (Exception e) when (e is FormatException or InvalidCastException or OverflowException or NotSupportedException or ArgumentException)
                    {   // a value that does not fit its column's type: the batch stops with an error
                        r.Truncate(at);
                        r.Error(Error(e), proc);
                        r.Done(doneToken, (ushort)((moreAfter ? Tds.DONE_MORE : 0) | Tds.DONE_ERROR), 0, 0);
                        return true;
                    }
                    break;
                case RowCount rc:
                    r.Done(doneToken, (ushort)(more | Tds.DONE_COUNT), CMD_ROWS, rc.Count);
                    break;
                case SqlError e:
                    r.Error(e, proc);
                    r.Done(doneToken, (ushort)(more | Tds.DONE_ERROR), 0, 0);
                    error = true;
                    break;
            }
        }
        if (items.Count == 0 && !moreAfter) r.Done(doneToken, 0, 0, 0);
        return error;
    }

    static SqlError Error(Exception e) => new SqlError { Message = e.Message };
}
