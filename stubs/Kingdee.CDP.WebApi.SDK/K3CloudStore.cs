// Stand-in for Kingdee.CDP.WebApi.SDK (K3Cloud ERP server, not rebuilt): the in-memory ERP that keeps the bills per form id; rows can be preloaded from <DataFolder>/<FormId>.json; queries answer only the rows their filter string asks for (K3CloudFilter), in the order of their order string.
using System.Text.RegularExpressions;
using Kingdee.CDP.WebApi.SDK.Common;
using Newtonsoft.Json.Linq;

namespace Kingdee.CDP.WebApi.SDK.Core
{
    /// <summary>
    /// The ERP's data: per form id its rows (JSON objects as saved; arrays of objects are entries).
    /// A preload file holds a JSON array of rows, or {"PkFieldName": "FMATERIALID", "Rows": [...]}.
    /// Document status (FDocumentStatus): Z draft, A created, B submitted, C audited, D re-audit.
    /// Queries evaluate the filter and order strings that the program writes (K3CloudFilter), so each answers only the rows it asks for.
    /// </summary>
    public class K3CloudStore
    {
        /// <summary>Folder of the preload files; by default the K3CLOUD_DATA_FOLDER environment variable.</summary>
        public static string DataFolder { get; set; } = Environment.GetEnvironmentVariable("K3CLOUD_DATA_FOLDER");

        static K3CloudStore shared;
        static readonly object sharedLock = new();

        /// <summary>The store of the current DataFolder (made anew when the folder changes).</summary>
        public static K3CloudStore Shared
        {
            get
            {
                lock (sharedLock)
                {
                    // When DataFolder changes, every bill saved so far is dropped and the store is
                    // reloaded from the new folder, whereas the real ERP keeps its bills in its
                    // database.
                    if (shared == null || shared.Folder != DataFolder) shared = new K3CloudStore(DataFolder);
                    return shared;
                }
            }
        }

        class Form
        {
            public string PkField = "FID";
            public readonly List<JObject> Rows = new();
            public int NumberSeq;
        }

        readonly Dictionary<string, Form> forms = new(StringComparer.OrdinalIgnoreCase);
        long nextId = 100000;

        public string Folder { get; }

        public K3CloudStore(string folder)
        {
            Folder = folder;
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder)) return;
            foreach (var file in Directory.GetFiles(folder, "*.json"))
            {
                var token = JToken.Parse(File.ReadAllText(file));
                var form = GetForm(Path.GetFileNameWithoutExtension(file), true);
                if (token is JObject o)
                {
                    form.PkField = (string)o["PkFieldName"] ?? form.PkField;
                    token = o["Rows"] ?? new JArray();
                }
                foreach (var row in token.OfType<JObject>())
                {
                    if (Get(row, "FDocumentStatus") == null) row["FDocumentStatus"] = "C";
                    if (Get(row, "FForbidStatus") == null) row["FForbidStatus"] = "A";
                    form.Rows.Add(row);
                }
            }
            var ids = forms.Values.SelectMany(f => f.Rows.SelectMany(r => IdValues(r, f.PkField)));
            nextId = Math.Max(nextId, ids.DefaultIfEmpty(0).Max() + 1);
            foreach (var f in forms.Values)
                foreach (var row in f.Rows)
                {
                    if (PkOf(row, f.PkField) == 0) row[f.PkField] = nextId++;
                    AssignEntryIds(row); // entries without FEntryID get one, also in rows that bring their own id
                }
        }

        static IEnumerable<long> IdValues(JObject row, string pk) =>
            row.Descendants().OfType<JProperty>()
                .Where(p => p.Name.Equals(pk, StringComparison.OrdinalIgnoreCase) || p.Name.Equals("FEntryID", StringComparison.OrdinalIgnoreCase))
                .Select(p => p.Value.Type == JTokenType.Integer ? (long)p.Value : 0);

        Form GetForm(string formId, bool create)
        {
            if (string.IsNullOrEmpty(formId)) return null;
            if (!forms.TryGetValue(formId, out var form) && create) forms[formId] = form = new Form();
            return form;
        }

        // ---- field access (keys are case-insensitive, "A.B" reads B of the object in A) ----

        static JToken Get(JObject obj, string key) => obj?.GetValue(key, StringComparison.OrdinalIgnoreCase);

        static long PkOf(JObject row, string pk) => long.TryParse((string)Get(row, pk) ?? (string)Get(row, "FID"), out var id) ? id : 0;

        static string NumberOf(JObject row) => (string)Get(row, "FBillNo") is { Length: > 0 } billNo ? billNo : (string)Get(row, "FNumber");

        static JToken GetPath(JObject obj, string path)
        {
            if (obj == null) return null;
            if (Get(obj, path) is { } flat) return flat;
            var dot = path.IndexOf('.');
            if (dot < 0) return null;
            return GetPath(Get(obj, path[..dot]) as JObject, path[(dot + 1)..]);
        }

        /// <summary>A query value: a referenced object gives its id (or number), other JSON its CLR value.</summary>
        static object Plain(JToken token) => token switch
        {
            null => null,
            JObject o => Plain(Get(o, "FID") ?? Get(o, "Id") ?? Get(o, "FNumber") ?? Get(o, "Number")),
            JValue v => v.Value,
            _ => token.ToString(Newtonsoft.Json.Formatting.None),
        };

        static IEnumerable<(string Name, JArray Entries)> EntryArrays(JObject row) =>
            row.Properties().Where(p => p.Value is JArray a && a.Count > 0 && a.All(u => u is JObject)).Select(p => (p.Name, (JArray)p.Value));

        void AssignEntryIds(JObject obj)
        {
            foreach (var (_, entries) in EntryArrays(obj).ToList())
                foreach (JObject entry in entries)
                {
                    if (!long.TryParse((string)Get(entry, "FEntryID"), out var id) || id == 0) entry["FEntryID"] = nextId++;
                    AssignEntryIds(entry);
                }
        }

        static List<string> List(JToken token) => token switch
        {
            null => [],
            JArray a => a.Select(u => (string)u).Where(u => !string.IsNullOrWhiteSpace(u)).ToList(),
            _ => ((string)token ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries).Select(u => u.Trim()).ToList(),
        };

        /// <summary>The rows named by Ids (or PkIds) and Numbers, with an error for each one not found.</summary>
        (List<JObject> Rows, List<string> Errors) Find(Form form, JObject param)
        {
            var rows = new List<JObject>();
            var errors = new List<string>();
            foreach (var id in List(Get(param, "Ids") ?? Get(param, "PkIds")).Concat(List(Get(param, "Id"))))
            {
                var row = form?.Rows.FirstOrDefault(r => PkOf(r, form.PkField).ToString() == id);
                if (row == null) errors.Add($"Id {id}: 单据不存在"); else rows.Add(row);
            }
            foreach (var no in List(Get(param, "Numbers")).Concat(List(Get(param, "Number"))))
            {
                var row = form?.Rows.FirstOrDefault(r => NumberOf(r) == no);
                if (row == null) errors.Add($"{no}: 单据不存在"); else rows.Add(row);
            }
            if (rows.Count == 0 && errors.Count == 0) errors.Add("没有指定单据");
            return (rows.Distinct().ToList(), errors);
        }

        // ---- operations ----

        /// <summary>Save or Draft: a model without a known id is added with a new id and number; one with an id is updated.</summary>
        public JObject Save(string formId, JObject param, bool draft = false)
        {
            lock (this)
            {
                var form = GetForm(formId, true);
                if (form == null) return K3CloudResponse.Failure("FormId 不能为空");
                var models = Get(param, "Model") switch { JArray a => a.OfType<JObject>().ToList(), JObject o => [o], _ => [] };
                if (models.Count == 0) return K3CloudResponse.Failure("Model 不能为空");
                var deleteEntry = (bool?)Get(param, "IsDeleteEntry") ?? true;
                var needReturn = List(Get(param, "NeedReturnFields"));
                var saved = new List<(object, string)>();
                var errors = new List<string>();
                var returnData = new JArray();
                foreach (var model in models)
                {
                    var id = PkOf(model, form.PkField);
                    JObject row;
                    if (id != 0)
                    {
                        row = form.Rows.FirstOrDefault(r => PkOf(r, form.PkField) == id);
                        if (row == null) { errors.Add($"Id {id}: 单据不存在"); continue; }
                        var status = (string)Get(row, "FDocumentStatus");
                        if (status is "B" or "C") { errors.Add($"{NumberOf(row)}: 单据已{(status == "B" ? "提交" : "审核")}，不允许修改"); continue; }
                        Merge(row, model, deleteEntry);
                        if (draft) row["FDocumentStatus"] = "Z";
                    }
                    else
                    {
                        row = (JObject)model.DeepClone();
                        row[form.PkField] = nextId++;
                        // A new bill without a number gets the form id followed by a six-digit
                        // counter kept for each form (the first SAL_SaleOrder save gives
                        // SAL_SaleOrder000001), whereas the real ERP numbers bills by its coding
                        // rules.
                        if (string.IsNullOrEmpty(NumberOf(row))) row["FBillNo"] = $"{formId}{++form.NumberSeq:D6}";
                        else if (form.Rows.Any(r => NumberOf(r) == NumberOf(row))) { errors.Add($"{NumberOf(row)}: 编码已存在"); nextId--; continue; }
                        row["FDocumentStatus"] = draft ? "Z" : "A";
                        if (Get(row, "FForbidStatus") == null) row["FForbidStatus"] = "A";
                        form.Rows.Add(row);
                    }
                    AssignEntryIds(row);
                    saved.Add((PkOf(row, form.PkField), NumberOf(row)));
                    var back = new JObject { [form.PkField] = PkOf(row, form.PkField) };
                    foreach (var key in needReturn) back[key] = GetPath(row, key)?.DeepClone();
                    returnData.Add(back);
                }
                return K3CloudResponse.Status(saved, errors, returnData);
            }
        }

        static void Merge(JObject row, JObject model, bool deleteEntry)
        {
            foreach (var p in model.Properties())
            {
                var old = Get(row, p.Name);
                if (p.Value is JArray newEntries && old is JArray oldEntries && newEntries.All(u => u is JObject))
                {
                    var merged = deleteEntry ? new JArray() : oldEntries;
                    foreach (JObject entry in newEntries)
                    {
                        var entryId = (string)Get(entry, "FEntryID");
                        var match = oldEntries.OfType<JObject>().FirstOrDefault(u => entryId is { Length: > 0 } and not "0" && (string)Get(u, "FEntryID") == entryId);
                        if (match != null) { Merge(match, entry, deleteEntry); if (deleteEntry) merged.Add(match); }
                        else merged.Add(entry.DeepClone());
                    }
                    old.Parent.Remove();
                    row[p.Name] = merged;
                }
                else
                {
                    old?.Parent.Remove();
                    row[p.Name] = p.Value.DeepClone();
                }
            }
        }

        /// <summary>Submit, CancelAssign, Audit, UnAudit, Delete, Forbid, Enable on the bills named by Ids/Numbers.</summary>
        public JObject Operate(string formId, string operation, JObject param)
        {
            lock (this)
            {
                var form = GetForm(formId, false);
                var (rows, errors) = Find(form, param);
                var done = new List<(object, string)>();
                foreach (var row in rows)
                {
                    var status = (string)Get(row, "FDocumentStatus");
                    (string[] from, string to) = operation.ToLowerInvariant() switch
                    {
                        "submit" => (new[] { "Z", "A", "D" }, "B"),
                        "cancelassign" => (new[] { "B" }, "A"),
                        "audit" => (new[] { "B" }, "C"),
                        "unaudit" => (new[] { "C" }, "D"),
                        "delete" => (new[] { "Z", "A", "D" }, (string)null),
                        "forbid" or "enable" => ((string[])null, (string)null),
                        _ => ((string[])null, "?"),
                    };
                    if (to == "?") return K3CloudResponse.Failure($"不支持的操作 {operation}");
                    if (from != null && !from.Contains(status)) { errors.Add($"{NumberOf(row)}: 单据状态({status})不允许{operation}"); continue; }
                    if (operation.Equals("delete", StringComparison.OrdinalIgnoreCase)) form.Rows.Remove(row);
                    else if (to != null) row["FDocumentStatus"] = to;
                    else row["FForbidStatus"] = operation.Equals("forbid", StringComparison.OrdinalIgnoreCase) ? "B" : "A";
                    done.Add((PkOf(row, form.PkField), NumberOf(row)));
                }
                return K3CloudResponse.Status(done, errors);
            }
        }

        /// <summary>The bill named by Id or Number, as kept.</summary>
        public JObject View(string formId, JObject param)
        {
            lock (this)
            {
                var form = GetForm(formId, false);
                var id = (string)Get(param, "Id");
                var no = (string)Get(param, "Number");
                var row = form?.Rows.FirstOrDefault(r => !string.IsNullOrEmpty(id) && id != "0" ? PkOf(r, form.PkField).ToString() == id : NumberOf(r) == no);
                return row == null ? K3CloudResponse.Failure($"{formId} {(string.IsNullOrEmpty(id) ? no : id)}: 单据不存在") : K3CloudResponse.Data(row.DeepClone());
            }
        }

        /// <summary>
        /// Rows of FormId projected on FieldKeys ("Key", "Key AS Alias", "Ref.FNumber", "Entry_FEntryID"); a key that is
        /// found in an entry (among the field keys, else among the fields of the filter) gives one row per entry.
        /// FilterString (K3CloudFilter) picks the rows, OrderString ("Key [ASC|DESC]", comma-separated) sorts them, and
        /// StartRow, Limit and TopRowCount page them.
        /// </summary>
        public List<List<object>> Query(JObject param)
        {
            lock (this)
            {
                var form = GetForm((string)Get(param, "FormId"), false);
                static string Clean(string k) => Regex.Replace(Regex.Replace(k, @"\s*\.\s*", ".").Trim(), @"\s+as\s+", " ", RegexOptions.IgnoreCase).Split(' ')[0];
                var keys = List(Get(param, "FieldKeys")).Select(Clean).ToList();
                K3CloudFilter filter;
                List<(string Key, bool Desc)> orders;
                try
                {
                    filter = new K3CloudFilter((string)Get(param, "FilterString"));
                    orders = List(Get(param, "OrderString")).Select(u => u.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries))
                        .Select(u => u.Length <= 2 && (u.Length == 1 || u[1].ToUpperInvariant() is "ASC" or "DESC")
                            ? (Clean(u[0]), u.Length == 2 && u[1].Equals("DESC", StringComparison.OrdinalIgnoreCase))
                            : throw new FormatException($"排序字段“{string.Join(' ', u)}”有误")).ToList();
                }
                catch (FormatException ex)
                {
                    return [[K3CloudResponse.Failure($"{Get(param, "FormId")}: {ex.Message}")]];
                }
                var rows = new List<Func<string, object>>();
                foreach (var row in form?.Rows ?? [])
                {
                    string entryName = null;
                    foreach (var key in keys.Concat(filter.Fields).Concat(orders.Select(u => u.Key)))
                    {
                        var head = key.Split('.')[0];
                        entryName = EntryArrays(row).Select(u => u.Name).FirstOrDefault(e =>
                            head.StartsWith(e + "_", StringComparison.OrdinalIgnoreCase) ||
                            (Get(row, head) == null && ((JArray)Get(row, e)).OfType<JObject>().Any(en => Get(en, head) != null)));
                        if (entryName != null) break;
                    }
                    var entries = entryName == null ? [null] : ((JArray)Get(row, entryName)).OfType<JObject>().ToList();
                    for (var i = 0; i < entries.Count; i++)
                    {
                        var (entry, index) = (entries[i], i);
                        object Read(string key) => Field(row, entry, entryName, index, key, form.PkField) is { } token ? Plain(token) : K3CloudFilter.Missing;
                        if (filter.Test(Read)) rows.Add(key => Read(key) is var v && v == K3CloudFilter.Missing ? null : v);
                    }
                }
                IEnumerable<Func<string, object>> sorted = rows;
                if (orders.Count > 0)
                {
                    var comparer = Comparer<object>.Create((a, b) => K3CloudFilter.Compare(a, b) ?? (a == null ? (b == null ? 0 : -1) : 1));
                    var ordered = orders[0].Desc ? rows.OrderByDescending(r => r(orders[0].Key), comparer) : rows.OrderBy(r => r(orders[0].Key), comparer);
                    foreach (var (key, desc) in orders.Skip(1)) ordered = desc ? ordered.ThenByDescending(r => r(key), comparer) : ordered.ThenBy(r => r(key), comparer);
                    sorted = ordered;
                }
                var paged = sorted.Skip(Math.Max(0, (int?)Get(param, "StartRow") ?? 0));
                if (((int?)Get(param, "TopRowCount") ?? 0) > 0) paged = paged.Take((int)Get(param, "TopRowCount"));
                else if (((int?)Get(param, "Limit") ?? 0) > 0) paged = paged.Take((int)Get(param, "Limit"));
                return paged.Select(r => keys.Select(r).ToList()).ToList();
            }
        }

        static JToken Field(JObject row, JObject entry, string entryName, int index, string key, string pk)
        {
            if (entry != null)
            {
                var inEntry = key.StartsWith(entryName + "_", StringComparison.OrdinalIgnoreCase) ? key[(entryName.Length + 1)..] : key;
                if (inEntry.Equals("FSeq", StringComparison.OrdinalIgnoreCase) && Get(entry, "FSeq") == null) return index + 1;
                if (GetPath(entry, inEntry) is { } v) return v;
                if (inEntry != key) return null;
            }
            if (GetPath(row, key) is { } h) return h;
            return key.Equals("FID", StringComparison.OrdinalIgnoreCase) || key.Equals(pk, StringComparison.OrdinalIgnoreCase) ? PkOf(row, pk) : null;
        }

        /// <summary>Makes a bill of TargetFormId (else the part of RuleId after '-') from each source bill, its entries limited to EntryIds.</summary>
        public JObject Push(string formId, JObject param)
        {
            lock (this)
            {
                var form = GetForm(formId, false);
                var rule = (string)Get(param, "RuleId") ?? "";
                var targetFormId = (string)Get(param, "TargetFormId") is { Length: > 0 } t ? t : rule.Contains('-') ? rule[(rule.LastIndexOf('-') + 1)..] : null;
                if (targetFormId == null) return K3CloudResponse.Failure($"转换规则 {rule} 没有目标单据");
                var (rows, errors) = Find(form, param);
                var entryIds = List(Get(param, "EntryIds"));
                var target = GetForm(targetFormId, true);
                var made = new List<(object, string)>();
                foreach (var src in rows)
                {
                    var bill = new JObject();
                    foreach (var p in src.Properties().Where(p => !p.Name.Equals(form.PkField, StringComparison.OrdinalIgnoreCase)
                        && !p.Name.Equals("FID", StringComparison.OrdinalIgnoreCase) && p.Name is not ("FBillNo" or "FNumber" or "FDocumentStatus")))
                    {
                        if (p.Value is JArray a && a.All(u => u is JObject) && a.Count > 0)
                        {
                            var list = new JArray();
                            foreach (JObject e in a.Where(e => entryIds.Count == 0 || entryIds.Contains((string)Get((JObject)e, "FEntryID"))))
                            {
                                var copy = (JObject)e.DeepClone();
                                copy["FSrcBillNo"] = NumberOf(src);
                                copy["FSrcEntryId"] = Get(e, "FEntryID")?.DeepClone();
                                copy.Remove("FEntryID");
                                list.Add(copy);
                            }
                            bill[p.Name] = list;
                        }
                        else bill[p.Name] = p.Value.DeepClone();
                    }
                    if ((string)Get(param, "TargetBillTypeId") is { Length: > 0 } billType) bill["FBillTypeID"] = new JObject { ["FNumber"] = billType };
                    bill["FSrcFormId"] = formId;
                    bill[target.PkField] = nextId++;
                    // A pushed bill is numbered in the same way as a saved one, from the target
                    // form's counter, and not by the target form's coding rules as in the real
                    // ERP.
                    bill["FBillNo"] = $"{targetFormId}{++target.NumberSeq:D6}";
                    bill["FDocumentStatus"] = "A";
                    AssignEntryIds(bill);
                    target.Rows.Add(bill);
                    made.Add((PkOf(bill, target.PkField), NumberOf(bill)));
                }
                return K3CloudResponse.Status(made, errors);
            }
        }

        /// <summary>Copies each basic-data row of PkIds to each organisation of TOrgIds (FUseOrgId).</summary>
        public JObject Allocate(string formId, JObject param)
        {
            lock (this)
            {
                var form = GetForm(formId, false);
                var (rows, errors) = Find(form, param);
                var audit = (bool?)Get(param, "IsAutoSubmitAndAudit") ?? false;
                var made = new List<(object, string)>();
                foreach (var row in rows)
                    foreach (var org in List(Get(param, "TOrgIds")))
                    {
                        var copy = (JObject)row.DeepClone();
                        copy[form.PkField] = nextId++;
                        Get(copy, "FUseOrgId")?.Parent.Remove();
                        copy["FUseOrgId"] = long.TryParse(org, out var orgId) ? orgId : org;
                        copy["FDocumentStatus"] = audit ? "C" : "A";
                        AssignEntryIds(copy);
                        form.Rows.Add(copy);
                        made.Add((PkOf(copy, form.PkField), NumberOf(copy)));
                    }
                return K3CloudResponse.Status(made, errors);
            }
        }

        /// <summary>Flex (auxiliary property) values: each model item keeps one row; an equal item gives the id already kept.</summary>
        public JObject FlexSave(string formId, JObject param)
        {
            lock (this)
            {
                var form = GetForm(formId, true);
                var made = new List<(object, string)>();
                foreach (var item in Get(param, "Model") switch { JArray a => a.OfType<JObject>(), JObject o => [o], _ => [] })
                {
                    var row = form.Rows.FirstOrDefault(r => JToken.DeepEquals(Strip(r, form.PkField), item));
                    if (row == null)
                    {
                        row = (JObject)item.DeepClone();
                        row[form.PkField] = nextId++;
                        form.Rows.Add(row);
                    }
                    made.Add((PkOf(row, form.PkField), ""));
                }
                return K3CloudResponse.Status(made, made.Count == 0 ? ["Model 不能为空"] : []);
            }
        }

        static JObject Strip(JObject row, string pk)
        {
            var copy = (JObject)row.DeepClone();
            copy.Remove(pk);
            return copy;
        }

        /// <summary>The form's metadata as far as the kept rows show it: key field, head fields and entries.</summary>
        public JObject QueryBusinessInfo(JObject param)
        {
            lock (this)
            {
                var formId = (string)Get(param, "FormId");
                var form = GetForm(formId, false);
                // A form that was never preloaded or saved to is reported as not existing, and
                // fields that no kept row holds are not listed, whereas the real ERP answers from
                // its form definitions.
                if (form == null) return K3CloudResponse.Failure($"表单 {formId} 不存在");
                var name = GetForm("BOS_ObjectType", false)?.Rows.FirstOrDefault(r => (string)Get(r, "FID") == formId) is { } t ? (string)Get(t, "FName") : formId;
                JArray Fields(IEnumerable<JObject> rows) => new(rows.SelectMany(r => r.Properties()).Where(p => p.Value is not JArray)
                    .Select(p => p.Name).Distinct(StringComparer.OrdinalIgnoreCase).Select(k => new JObject { ["Key"] = k, ["FieldName"] = k, ["PropertyName"] = k }));
                var entrys = new JArray(new JObject { ["Key"] = "FBillHead", ["EntryPkFieldName"] = form.PkField, ["Fields"] = Fields(form.Rows) });
                foreach (var entryName in form.Rows.SelectMany(r => EntryArrays(r).Select(u => u.Name)).Distinct(StringComparer.OrdinalIgnoreCase))
                    entrys.Add(new JObject
                    {
                        ["Key"] = entryName, ["ParentKey"] = "FBillHead", ["EntryPkFieldName"] = "FEntryID",
                        ["Fields"] = Fields(form.Rows.SelectMany(r => (Get(r, entryName) as JArray)?.OfType<JObject>() ?? [])),
                    });
                var info = new JObject
                {
                    ["Id"] = formId,
                    ["Name"] = new JArray(new JObject { ["Key"] = 2052, ["Value"] = name }),
                    ["PkFieldName"] = form.PkField,
                    ["PkFieldType"] = "int",
                    ["Entrys"] = entrys,
                };
                var reply = K3CloudResponse.Status([], []);
                reply["Result"]["NeedReturnData"] = info;
                return reply;
            }
        }

        /// <summary>Checks the organisation number against ORG_Organizations; an organisation not kept there is refused.</summary>
        public JObject SwitchOrg(JObject param)
        {
            lock (this)
            {
                var number = (string)Get(param, "OrgNumber");
                var orgs = GetForm("ORG_Organizations", false);
                // Only the organisation is checked and nothing is switched: later calls see the
                // rows of every organisation alike, whereas the real SwitchOrg changes the
                // organisation that the session works in.
                var org = orgs?.Rows.FirstOrDefault(r => (string)Get(r, "FNumber") == number);
                return org == null ? K3CloudResponse.Failure($"组织 {number} 不存在") : K3CloudResponse.Status([(PkOf(org, orgs.PkField), number)], []);
            }
        }

        /// <summary>Parts (1 MB) of the file kept as &lt;DataFolder&gt;/attachments/&lt;FileId&gt;/&lt;FileName&gt;.</summary>
        public JObject AttachmentDownLoad(JObject param)
        {
            var fileId = (string)Get(param, "FileId") ?? "";
            // Attachments are read from the local folder rather than from the ERP's attachment
            // storage, so a FileId that has no folder there, or that holds characters not allowed
            // in a file name, gives the not-found reply.
            var dir = string.IsNullOrEmpty(Folder) || fileId.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 ? null : Path.Combine(Folder, "attachments", fileId);
            var file = dir != null && Directory.Exists(dir) ? Directory.GetFiles(dir).FirstOrDefault() : null;
            if (file == null) return new JObject { ["Result"] = new JObject { ["IsLast"] = true, ["Message"] = $"附件 {fileId} 不存在" } };
            var bytes = File.ReadAllBytes(file);
            var start = Math.Min((long?)Get(param, "StartIndex") ?? 0, bytes.LongLength);
            var length = (int)Math.Min(1024 * 1024, bytes.LongLength - start);
            return new JObject
            {
                ["Result"] = new JObject
                {
                    ["StartIndex"] = start + length, ["IsLast"] = start + length >= bytes.LongLength, ["FileSize"] = bytes.LongLength,
                    ["FileName"] = Path.GetFileName(file), ["FilePart"] = Convert.ToBase64String(bytes, (int)start, length), ["Message"] = "",
                },
            };
        }
    }
}
