/*
 * Fetches the NBP table A exchange rates over HTTP and prints them to the console. main builds one
 * async workflow that awaits pobierzKursyWalut. That function downloads the JSON, deserializes it
 * into a list of KursyWalut records, each holding a list of Waluta rates, and yields Some list, or
 * None after printing the error. main then passes the list to wyswietlKursy, which writes a header
 * line per table followed by one line per currency. Both record classes give field-by-field
 * equality, hashing and ordering, so two instances with the same data compare as equal.
 */
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Collections;
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Net.Http;
using Newtonsoft.Json;

[CompilationMapping(SourceConstructFlags.Module)]
public static partial class Program
{
    /// <summary>
    /// The NBP table A address, unless the environment variable NBP_API_URL names another; read at
    /// each call.
    /// </summary>
    public static string apiUrl
    {
        get
        {
            return Environment.GetEnvironmentVariable("NBP_API_URL") ?? "https://api.nbp.pl/api/exchangerates/tables/A/?format=json";
        }
    }

    /// <summary>
    /// Returns a cold async that yields Some with the parsed tables, or None if anything inside the
    /// try block throws; nothing is sent until the workflow is run.
    /// </summary>
    public static FSharpAsync<FSharpOption<FSharpList<KursyWalut>>> pobierzKursyWalut()
    {
        FSharpAsyncBuilder builder = ExtraTopLevelOperators.DefaultAsyncBuilder;
        // Delay creates a fresh HttpClient on each run, and Using disposes it when the workflow
        // ends, whether by result or by error. Construction of the client sits outside TryWith, so
        // only failures in the request, the body read or the deserialization reach the handler.
        return builder.Delay(FSharpFunc<Unit, FSharpAsync<FSharpOption<FSharpList<KursyWalut>>>>.FromConverter(_ =>
            builder.Using(new HttpClient(), FSharpFunc<HttpClient, FSharpAsync<FSharpOption<FSharpList<KursyWalut>>>>.FromConverter(client =>
                builder.TryWith(
                    builder.Delay(FSharpFunc<Unit, FSharpAsync<FSharpOption<FSharpList<KursyWalut>>>>.FromConverter(__ =>
                        builder.Bind(
                            FSharpAsync.AwaitTask(client.GetAsync(apiUrl)),
                            FSharpFunc<HttpResponseMessage, FSharpAsync<FSharpOption<FSharpList<KursyWalut>>>>.FromConverter(response =>
                                builder.Bind(
                                    FSharpAsync.AwaitTask(response.Content.ReadAsStringAsync()),
                                    FSharpFunc<string, FSharpAsync<FSharpOption<FSharpList<KursyWalut>>>>.FromConverter(json =>
                                    {
                                        // Newtonsoft builds each record through its constructor,
                                        // matching JSON properties to the parameter names table,
                                        // no, effectiveDate, rates and currency, code, mid.
                                        FSharpList<KursyWalut> kursy = JsonConvert.DeserializeObject<FSharpList<KursyWalut>>(json);
                                        return builder.Return(FSharpOption<FSharpList<KursyWalut>>.Some(kursy));
                                    })))))),
                    FSharpFunc<Exception, FSharpAsync<FSharpOption<FSharpList<KursyWalut>>>>.FromConverter(exn =>
                    {
                        // Any exception is turned into a printed message plus None, so callers
                        // never see it thrown; the caller only learns that data is missing.
                        ExtraTopLevelOperators.PrintFormatLine<FSharpFunc<string, Unit>>(new PrintfFormat<FSharpFunc<string, Unit>, TextWriter, Unit, Unit, string>("Wystąpił błąd: %s")).Invoke(exn.Message);
                        return builder.Return(FSharpOption<FSharpList<KursyWalut>>.None);
                    }))))));
    }

    /// <summary>
    /// Prints the tables in list order. Each table gets a "Tabela" line and then its rates in the
    /// order the list holds them; an empty list prints nothing.
    /// </summary>
    public static void wyswietlKursy(FSharpList<KursyWalut> kursy)
    {
        foreach (KursyWalut kurs in kursy)
        {
            // The format is curried over three strings, and InvokeFast below applies all three at
            // once instead of calling one argument at a time.
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, Unit>>> printTable = ExtraTopLevelOperators.PrintFormatLine<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, Unit>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, Unit>>>, TextWriter, Unit, Unit, Tuple<string, string, string>>("Tabela: %s, Nr: %s, Data: %s"));
            FSharpFunc<string, string>.InvokeFast<string, Unit>(printTable, kurs.table, kurs.no, kurs.effectiveDate);
            foreach (Waluta waluta in kurs.rates)
            {
                // %f prints the decimal mid rate with F#'s default fixed-point formatting rather
                // than the full precision of the decimal.
                FSharpFunc<string, FSharpFunc<string, FSharpFunc<decimal, Unit>>> printRate = ExtraTopLevelOperators.PrintFormatLine<FSharpFunc<string, FSharpFunc<string, FSharpFunc<decimal, Unit>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<decimal, Unit>>>, TextWriter, Unit, Unit, Tuple<string, string, decimal>>("Waluta: %s, Kod: %s, Kurs średni: %f"));
                FSharpFunc<string, string>.InvokeFast<decimal, Unit>(printRate, waluta.currency, waluta.code, waluta.mid);
            }
        }
    }

    /// <summary>
    /// Entry point: runs the whole fetch-and-print workflow on the calling thread and waits until
    /// it finishes.
    /// </summary>
    [EntryPoint]
    public static int main(string[] argv)
    {
        FSharpAsyncBuilder builder = ExtraTopLevelOperators.DefaultAsyncBuilder;
        FSharpAsync<Unit> program = builder.Delay(FSharpFunc<Unit, FSharpAsync<Unit>>.FromConverter(_ =>
            builder.Bind(
                pobierzKursyWalut(),
                FSharpFunc<FSharpOption<FSharpList<KursyWalut>>, FSharpAsync<Unit>>.FromConverter(kursy =>
                {
                    // An F# option's None is represented as null, so this null test is the None
                    // branch; otherwise Value is the deserialized list.
                    if (kursy == null)
                    {
                        ExtraTopLevelOperators.PrintFormatLine<Unit>(new PrintfFormat<Unit, TextWriter, Unit, Unit, Unit>("Brak danych o kursach walut."));
                    }
                    else
                    {
                        wyswietlKursy(kursy.Value);
                    }
                    // Zero completes the workflow with unit after either branch has printed.
                    return builder.Zero();
                }))));
        // The null arguments leave the timeout and cancellation token at RunSynchronously's
        // defaults.
        FSharpAsync.RunSynchronously(program, null, null);
        // The exit code is 0 both when rates were printed and when the fetch failed.
        return 0;
    }

    /// <summary>
    /// One rate table: its letter, its number, its effective date as a string, and its list of
    /// currency rates. It is immutable after construction, with equality and ordering taken over
    /// all four fields.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class KursyWalut : IEquatable<KursyWalut>, IStructuralEquatable, IComparable<KursyWalut>, IComparable, IStructuralComparable
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string tableName;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string number;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string effectiveDateValue;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpList<Waluta> ratesList;

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string table { get { return tableName; } }
        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public string no { get { return number; } }
        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public string effectiveDate { get { return effectiveDateValue; } }
        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public FSharpList<Waluta> rates { get { return ratesList; } }

        /// <summary>
        /// Orders by table, then no, then effectiveDate, using ordinal string comparison, and only
        /// then by the rates list element by element. A null argument sorts before this instance.
        /// </summary>
        public int CompareTo(KursyWalut obj)
        {
            if (obj == null) return 1;
            int res;
            res = string.CompareOrdinal(table, obj.table);
            if (res != 0) return res;
            res = string.CompareOrdinal(no, obj.no);
            if (res != 0) return res;
            res = string.CompareOrdinal(effectiveDate, obj.effectiveDate);
            if (res != 0) return res;
            return ((IStructuralComparable)rates).CompareTo(obj.rates, LanguagePrimitives.GenericComparer);
        }

        public int CompareTo(object obj)
        {
            // A null argument is passed on to the typed overload and gives 1; an argument of any
            // other type throws InvalidCastException from the cast.
            return this.CompareTo((KursyWalut)obj);
        }

        /// <summary>
        /// Same field order as the typed overload, but the supplied comparer is used only for the
        /// rates list; strings stay ordinal.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            KursyWalut kursy = (KursyWalut)obj;
            if (kursy == null) return 1;

            int res;
            res = string.CompareOrdinal(table, kursy.table);
            if (res != 0) return res;
            res = string.CompareOrdinal(no, kursy.no);
            if (res != 0) return res;
            res = string.CompareOrdinal(effectiveDate, kursy.effectiveDate);
            if (res != 0) return res;
            return ((IStructuralComparable)rates).CompareTo(kursy.rates, comp);
        }

        public int GetHashCode(IEqualityComparer comp)
        {
            int num = 0;
            // Fields are folded in reverse declaration order, rates first and table last. Each
            // step adds the field's hash to num shifted left by 6 plus num shifted right by 2,
            // plus a fixed constant. On the first step num is 0, so the result is just the
            // constant plus the rates hash. A null string contributes 0.
            num = -1640531527 + (((IStructuralEquatable)rates).GetHashCode(comp) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (((effectiveDate == null)
                                    ? 0
                                    : effectiveDate.GetHashCode())
                            + ((num << 6) + (num >> 2)));
            num = -1640531527 + (((no == null)
                                    ? 0
                                    : no.GetHashCode())
                            + ((num << 6) + (num >> 2)));
            num = -1640531527 + (((table == null)
                                    ? 0
                                    : table.GetHashCode())
                            + ((num << 6) + (num >> 2)));
            return num;
        }

        public override int GetHashCode()
        {
            // Delegates to the comparer-taking overload with F#'s generic equality comparer, so it
            // agrees with Equals.
            return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Strings are compared ordinally and the rates list with the supplied comparer; a null or
        /// non-KursyWalut argument yields false.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            var kursy = obj as KursyWalut;
            if (kursy != null)
            {
                return string.Equals(table, kursy.table) &&
                       string.Equals(no, kursy.no) &&
                       string.Equals(effectiveDate, kursy.effectiveDate) &&
                       ((IStructuralEquatable)rates).Equals(kursy.rates, comp);
            }
            return false;
        }

        public bool Equals(KursyWalut obj)
        {
            if (obj == null) return false;
            // The rates lists are equal only if they have the same length and each Waluta at the
            // same position is equal by its own Equals.
            return string.Equals(table, obj.table) &&
                   string.Equals(no, obj.no) &&
                   string.Equals(effectiveDate, obj.effectiveDate) &&
                   LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(rates, obj.rates);
        }

        public override bool Equals(object obj)
        {
            var kursy = obj as KursyWalut;
            return kursy != null && this.Equals(kursy);
        }

        /// <summary>
        /// The DynamicDependency keeps the fields and properties of this type from being trimmed
        /// away, since serializers and %A reach them by reflection.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(KursyWalut))]
        public KursyWalut(string table, string no, string effectiveDate, FSharpList<Waluta> rates)
        {
            this.tableName = table;
            this.number = no;
            this.effectiveDateValue = effectiveDate;
            this.ratesList = rates;
        }

        public override string ToString()
        {
            // %+A prints the record's fields by name, recursing into the rates list.
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<KursyWalut, string>>(new PrintfFormat<FSharpFunc<KursyWalut, string>, Unit, string, string, KursyWalut>("%+A")).Invoke(this);
        }
    }

    /// <summary>
    /// One currency's average rate: its name, its code and its mid value as a decimal.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class Waluta : IEquatable<Waluta>, IStructuralEquatable, IComparable<Waluta>, IComparable, IStructuralComparable
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string currencyName;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string currencyCode;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal decimal midRate;

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string currency { get { return currencyName; } }
        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public string code { get { return currencyCode; } }
        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public decimal mid { get { return midRate; } }

        public int CompareTo(Waluta obj)
        {
            if (obj == null) return 1;
            int res;
            res = string.CompareOrdinal(currency, obj.currency);
            if (res != 0) return res;
            res = string.CompareOrdinal(code, obj.code);
            if (res != 0) return res;
            // mid is compared last, so two rates with the same name and code sort by value, for
            // example 3.9 before 4.1.
            return decimal.Compare(mid, obj.mid);
        }

        public int CompareTo(object obj)
        {
            return this.CompareTo((Waluta)obj);
        }

        public int CompareTo(object obj, IComparer comp)
        {
            Waluta waluta = (Waluta)obj;
            if (waluta == null) return 1;

            int res;
            res = string.CompareOrdinal(currency, waluta.currency);
            if (res != 0) return res;
            res = string.CompareOrdinal(code, waluta.code);
            if (res != 0) return res;
            return decimal.Compare(mid, waluta.mid);
        }

        public int GetHashCode(IEqualityComparer comp)
        {
            int num = 0;
            // Uses the same mixing step as KursyWalut over mid, code and currency, in that order.
            // Decimals that are equal in value, such as 4.10 and 4.1, hash the same, which keeps
            // hashing consistent with Equals.
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, mid) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (((code == null)
                                    ? 0
                                    : code.GetHashCode())
                            + ((num << 6) + (num >> 2)));
            num = -1640531527 + (((currency == null)
                                    ? 0
                                    : currency.GetHashCode())
                            + ((num << 6) + (num >> 2)));
            return num;
        }

        public override int GetHashCode()
        {
            return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            var waluta = obj as Waluta;
            if (waluta != null)
            {
                // mid uses decimal value equality, so a rate read as 4.10 equals one read as 4.1.
                return string.Equals(currency, waluta.currency) &&
                       string.Equals(code, waluta.code) &&
                       mid == waluta.mid;
            }
            return false;
        }

        public bool Equals(Waluta obj)
        {
            if (obj == null) return false;
            return string.Equals(currency, obj.currency) &&
                   string.Equals(code, obj.code) &&
                   mid == obj.mid;
        }

        public override bool Equals(object obj)
        {
            var waluta = obj as Waluta;
            return waluta != null && this.Equals(waluta);
        }

        /// <summary>
        /// This constructor is the only way to set the fields, and its parameter names are the ones
        /// the JSON properties are matched against.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Waluta))]
        public Waluta(string currency, string code, decimal mid)
        {
            this.currencyName = currency;
            this.currencyCode = code;
            this.midRate = mid;
        }

        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Waluta, string>>(new PrintfFormat<FSharpFunc<Waluta, string>, Unit, string, string, Waluta>("%+A")).Invoke(this);
        }
    }
}
