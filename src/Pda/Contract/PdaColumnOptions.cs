/*
 * Ordered list of drop-down options. It can be built from an option list or a value-to-label
 * dictionary and turned back into a dictionary.
 */
using System.Collections;

namespace Lanvirex.Application.Pda.Contract;

/// <summary>
/// 下拉列的选项(值和显示文本, 按加入的顺序); 可由选项列表或 值->文本 字典给出, 也可转为字典
/// </summary>
public class PdaColumnOptions : IEnumerable<PdaColumnOption>
{
    private readonly List<PdaColumnOption> _items = new();

    public PdaColumnOptions() { }

    /// <summary>Options in the given order; JSON readers fill a stored schema's options through it.</summary>
    public PdaColumnOptions(IEnumerable<PdaColumnOption> options) => _items.AddRange(options ?? []);

    public int Count => _items.Count;

    public void Add(PdaColumnOption option) => _items.Add(option);

    public void Add(string value, string label) => _items.Add(new PdaColumnOption(value, label));

    public void Clear() => _items.Clear();

    public IEnumerator<PdaColumnOption> GetEnumerator() => _items.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    public static implicit operator PdaColumnOptions(List<PdaColumnOption> options)
    {
        var result = new PdaColumnOptions();
        // A null list gives an empty set; the same option instances are added, not new ones.
        options?.ForEach(result.Add);
        return result;
    }

    public static implicit operator PdaColumnOptions(Dictionary<string, string> options)
    {
        var result = new PdaColumnOptions();
        // A null dictionary gives an empty set; otherwise the order follows the dictionary's
        // enumeration.
        foreach (var (value, label) in options ?? new()) result.Add(value, label);
        return result;
    }

    /// <summary>
    /// Duplicate values keep the label of the first occurrence, e.g. options (1,A) then (1,B) give
    /// {1: A}; a null set converts to a null dictionary.
    /// </summary>
    public static implicit operator Dictionary<string, string>(PdaColumnOptions options) =>
        options?.GroupBy(r => r.Value).ToDictionary(r => r.Key, r => r.First().Label);
}
