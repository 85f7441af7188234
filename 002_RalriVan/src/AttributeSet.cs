/*
 * Holds named attribute values, where setting an existing name overwrites it. Callers list the
 * names and can check a name before reading its value.
 */
namespace RalriVan
{
  using System.Collections.Generic;
  using System.Linq;

  public class AttributeSet
  {
    private readonly Dictionary<string, object> attributes;

    public AttributeSet()
    {
      this.attributes = new Dictionary<string, object>();
    }

    public void SetAttribute(string name, object value)
    {
      if (this.attributes.ContainsKey(name))
      {
        this.attributes[name] = value;
      }
      else
      {
        this.attributes.Add(name, value);
      }
    }

    public IList<string> GetNames()
    {
      return this.attributes.Keys.ToList();
    }

    public object GetValue(string name)
    {
      // Throws KeyNotFoundException for a name that was never set, which is why GetScript checks
      // GetNames first.
      return this.attributes[name];
    }
  }
}
