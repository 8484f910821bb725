/*
 * Pairs a name with a value; both stay settable after construction.
 */
namespace jalvoLor;

public class TWLicCustomField(string name, string value)
{
    public string Name { get; set; } = name;
    public string Value { get; set; } = value;
}
