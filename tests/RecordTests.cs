/*
 * Checks that the simulation state and both rate records follow structural equality, hashing and
 * ordering. Equal field values make equal records, and order is decided by the first field that
 * differs, in declaration order.
 */
extern alias Rates;

using System;
using Microsoft.FSharp.Collections;
using Xunit;
using KursyWalut = Rates::Program.KursyWalut;
using Waluta = Rates::Program.Waluta;

namespace Tests;

public class RecordTests
{
    /// <summary>
    /// Each later value is greater at one field and smaller or empty at every field after it.
    /// Passing therefore shows that earlier fields outrank later ones.
    /// </summary>
    static void AssertRules<T>(T value, T equal, T[] laterByFirstDifferingField) where T : class, IComparable<T>
    {
        Assert.True(value.Equals(equal));
        Assert.Equal(value.GetHashCode(), equal.GetHashCode());
        Assert.Equal(0, value.CompareTo(equal));
        foreach (T later in laterByFirstDifferingField)
        {
            Assert.True(value.CompareTo(later) < 0, later.ToString());
            Assert.True(later.CompareTo(value) > 0, later.ToString());
            Assert.False(value.Equals(later));
        }
        // Any instance sorts after null, so the comparison must return exactly 1.
        Assert.Equal(1, value.CompareTo(null));
    }

    static FSharpList<Waluta> Rates(params Waluta[] rates) => ListModule.OfArray(rates);

    [Fact]
    public void RecordsCompareByFieldsInOrderAndAfterNull()
    {
        AssertRules(new Verlet.State(1, 2, 3, 4), new Verlet.State(1, 2, 3, 4), new[]
        {
            new Verlet.State(2, 0, 0, 0), new Verlet.State(1, 3, 0, 0), new Verlet.State(1, 2, 4, 0), new Verlet.State(1, 2, 3, 5),
        });

        var euro = new Waluta("euro", "EUR", 4.2207m);
        // 4.22070m differs from 4.2207m only in scale. Decimal equality and hashing ignore scale,
        // so the records must still match.
        AssertRules(euro, new Waluta("euro", "EUR", 4.22070m), new[]
        {
            new Waluta("funt", "AAA", 0m), new Waluta("euro", "EUS", 0m), new Waluta("euro", "EUR", 4.2208m),
        });

        var table = new KursyWalut("A", "238/A/NBP/2026", "2026-12-10", Rates(euro));
        // The last entry differs only inside its rates list, 4.2207 against 4.2208, so the list
        // elements take part in the comparison.
        AssertRules(table, new KursyWalut("A", "238/A/NBP/2026", "2026-12-10", Rates(new Waluta("euro", "EUR", 4.2207m))), new[]
        {
            new KursyWalut("B", "000", "2000-01-01", Rates()),
            new KursyWalut("A", "239/A/NBP/2026", "2000-01-01", Rates()),
            new KursyWalut("A", "238/A/NBP/2026", "2026-12-11", Rates()),
            new KursyWalut("A", "238/A/NBP/2026", "2026-12-10", Rates(new Waluta("euro", "EUR", 4.2208m))),
        });

        // Only the label of rates is checked, not its content.
        foreach (string field in new[] { "table = \"A\"", "no = \"238/A/NBP/2026\"", "effectiveDate = \"2026-12-10\"", "rates =" })
        {
            Assert.Contains(field, table.ToString());
        }
        foreach (string field in new[] { "currency = \"euro\"", "code = \"EUR\"", "mid = 4.2207" })
        {
            Assert.Contains(field, euro.ToString());
        }
    }
}
