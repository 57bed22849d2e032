// Stand-in for Stimulsoft.Report.Dictionary: the report's dictionary of business objects, data sources and variables.
using System.Collections;
using System.Data;
using System.Reflection;

namespace Stimulsoft.Report.Dictionary
{
    /// <summary>A named collection; the string indexer gives null for an unknown name.</summary>
    public class StiNamedCollection<T> : IEnumerable<T> where T : class
    {
        protected readonly List<T> Items = new();
        readonly Func<T, string> name;
        public StiNamedCollection(Func<T, string> name) => this.name = name;
        public T this[string key] => Items.FirstOrDefault(u => name(u) == key);
        public int Count => Items.Count;
        public bool Contains(string key) => this[key] != null;
        public void Add(T item) => Items.Add(item);
        public void Remove(T item) => Items.Remove(item);
        public void Remove(string key) => Items.RemoveAll(u => name(u) == key);
        public IEnumerator<T> GetEnumerator() => Items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => Items.GetEnumerator();
    }

    public class StiDataColumn
    {
        public string Name { get; set; }
        public string Alias { get; set; }
        public Type Type { get; set; }
    }

    public class StiDataColumnsCollection : StiNamedCollection<StiDataColumn>
    {
        public StiDataColumnsCollection() : base(u => u.Name) { }
    }

    public class StiBusinessObject
    {
        public string Category { get; set; } = "";
        public string Name { get; set; }
        public string Alias { get; set; }
        public string Guid { get; set; } = System.Guid.NewGuid().ToString("N");
        public StiDataColumnsCollection Columns { get; } = new();
        public StiBusinessObjectsCollection BusinessObjects { get; } = new();

        /// <summary>Business object with columns from the item type's properties; list properties of objects become child business objects.</summary>
        internal static StiBusinessObject FromType(string name, Type itemType, int level)
        {
            var bo = new StiBusinessObject { Name = name, Alias = name };
            if (itemType == null) return bo;
            foreach (var p in itemType.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(u => u.GetIndexParameters().Length == 0))
            {
                var child = ElementType(p.PropertyType);
                if (child != null && level < 3) bo.BusinessObjects.Add(FromType(p.Name, child, level + 1));
                else bo.Columns.Add(new StiDataColumn { Name = p.Name, Alias = p.Name, Type = p.PropertyType });
            }
            return bo;
        }

        internal static Type ElementType(Type type)
        {
            if (type == typeof(string) || !typeof(IEnumerable).IsAssignableFrom(type)) return null;
            var item = type.IsArray ? type.GetElementType() : type.GetInterfaces().Append(type)
                .FirstOrDefault(u => u.IsGenericType && u.GetGenericTypeDefinition() == typeof(IEnumerable<>))?.GetGenericArguments()[0];
            return item == null || item.IsPrimitive || item == typeof(string) || item == typeof(decimal) || item == typeof(object) ? null : item;
        }
    }

    public class StiBusinessObjectsCollection : StiNamedCollection<StiBusinessObject>
    {
        public StiBusinessObjectsCollection() : base(u => u.Name) { }
    }

    public class StiDataSource
    {
        public string Name { get; set; }
        public string Alias { get; set; }
        public DataTable Table { get; set; }
        public StiDataColumnsCollection Columns { get; } = new();
    }

    public class StiDataSourcesCollection : StiNamedCollection<StiDataSource>
    {
        public StiDataSourcesCollection() : base(u => u.Name) { }
    }

    public class StiVariable
    {
        public StiVariable(string category, string name, string alias, Type type, string value, bool readOnly)
        {
            Category = category; Name = name; Alias = alias; Type = type; Value = value; ReadOnly = readOnly;
        }

        public string Category { get; set; }
        public string Name { get; set; }
        public string Alias { get; set; }
        public Type Type { get; set; }
        public string Value { get; set; }
        public bool ReadOnly { get; set; }
    }

    public class StiVariablesCollection : StiNamedCollection<StiVariable>
    {
        public StiVariablesCollection() : base(u => u.Name) { }
    }

    public class StiDictionary
    {
        readonly StiReport report;
        internal StiDictionary(StiReport report) => this.report = report;

        public StiBusinessObjectsCollection BusinessObjects { get; } = new();
        public StiDataSourcesCollection DataSources { get; } = new();
        public StiVariablesCollection Variables { get; } = new();

        /// <summary>Adds a business object for each registered object that the dictionary lacks.</summary>
        public void SynchronizeBusinessObjects()
        {
            foreach (var (name, data) in report.BusinessObjectsData)
                if (BusinessObjects[name] == null) BusinessObjects.Add(StiBusinessObject.FromType(name, StiReport.ItemType(data), 0));
        }

        /// <summary>Adds a data source for each table of the registered data sets, and the business objects.</summary>
        public Task SynchronizeAsync()
        {
            foreach (var table in report.DataSets.SelectMany(u => u.Tables.Cast<DataTable>()))
            {
                if (DataSources[table.TableName] != null) continue;
                var source = new StiDataSource { Name = table.TableName, Alias = table.TableName, Table = table };
                foreach (DataColumn c in table.Columns) source.Columns.Add(new StiDataColumn { Name = c.ColumnName, Alias = c.Caption, Type = c.DataType });
                DataSources.Add(source);
            }
            SynchronizeBusinessObjects();
            return Task.CompletedTask;
        }
    }
}
