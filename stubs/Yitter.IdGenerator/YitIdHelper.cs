// Stand-in for Yitter.IdGenerator: unique, increasing 64-bit ids (milliseconds since a base time, worker id, sequence).
namespace Yitter.IdGenerator;

public class IdGeneratorOptions
{
    public IdGeneratorOptions() { }
    public IdGeneratorOptions(ushort workerId) { WorkerId = workerId; }
    public ushort WorkerId { get; set; }
    public byte WorkerIdBitLength { get; set; } = 6;
    public byte SeqBitLength { get; set; } = 6;
    public DateTime BaseTime { get; set; } = new(2020, 2, 20, 2, 20, 2, 20, DateTimeKind.Utc);
}

public interface IIdGenerator
{
    long NewLong();
}

/// <summary>Ids are (ms since BaseTime) shifted over worker id and sequence; when a millisecond's sequence is spent the id
/// borrows from the next millisecond, so ids never repeat and always increase.</summary>
public class DefaultIdGenerator : IIdGenerator
{
    readonly IdGeneratorOptions o;
    readonly object gate = new();
    long last;
    public DefaultIdGenerator(IdGeneratorOptions options)
    {
        o = options ?? new IdGeneratorOptions();
        if (o.WorkerIdBitLength + o.SeqBitLength > 22) throw new ArgumentException("WorkerIdBitLength + SeqBitLength must be at most 22");
        if (o.WorkerId >= 1 << o.WorkerIdBitLength) throw new ArgumentException("WorkerId is too large for WorkerIdBitLength");
    }
    public long NewLong()
    {
        var ms = (long)(DateTime.UtcNow - o.BaseTime.ToUniversalTime()).TotalMilliseconds;
        var id = (ms << (o.WorkerIdBitLength + o.SeqBitLength)) | ((long)o.WorkerId << o.SeqBitLength);
        lock (gate)
        {
            last = id > last ? id : NextAfter(last);
            return last;
        }
    }
    long NextAfter(long prev)
    {
        var seqMask = (1L << o.SeqBitLength) - 1;
        if ((prev & seqMask) < seqMask) return prev + 1;
        // sequence spent: move to the next millisecond, same worker, sequence 0
        var shift = o.WorkerIdBitLength + o.SeqBitLength;
        return ((prev >> shift) + 1 << shift) | ((long)o.WorkerId << o.SeqBitLength);
    }
}

public static class YitIdHelper
{
    static IIdGenerator generator;
    static readonly object gate = new();
    public static IIdGenerator IdGenInstance => generator;
    public static void SetIdGenerator(IdGeneratorOptions options) { lock (gate) generator = new DefaultIdGenerator(options); }
    public static long NextId()
    {
        if (generator == null) lock (gate) generator ??= new DefaultIdGenerator(new IdGeneratorOptions(1));
        return generator.NewLong();
    }
}
