namespace Lanvirex.Application.Model;

public enum SchemaElType
{
    ElInput,
    ElSelect,
    ElInputNumber,
    ElDate,
    Input,
    Select,
    InputNumber,
    Date,
    input,
    select,
    number,
    date,
    DatePicker,
    ElDatePicker,
    inputNumber,
    DateTime,
    Datepicker,
}
