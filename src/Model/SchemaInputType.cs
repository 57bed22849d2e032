namespace Lanvirex.Application.Model;

public enum SchemaInputType
{
    Input,
    DateTime,
    Select,
    input,
    date,
    checkbox,
    Selector,
    DateRange,
    INPUT,
    DATERANGE,
    SELECT,
    text,
    select,
    Text,
    Date,
    DateTimeRange,
    DateInput,
    SelectRadio,
    Options,
    daterange,
    Datetimerange,
}
