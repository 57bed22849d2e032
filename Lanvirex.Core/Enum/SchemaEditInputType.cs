namespace Lanvirex.Core.Enum;

public enum SchemaEditInputType
{
    Date,
    Input,
    Double,
    Text,
    Options,
    Lookup,
    Select,
    Number,
    DatePicker,
    Switch,
    Enum,
    Checkbox,
    Radio,
    input,
    输入框,
    select,
    DateTimePicker,
    dropdown,
    Integer,
    OptionEnum,
    ForeignKeyLookup,
    lookup,
}
