using System.Collections.Generic;

namespace Zenvavia.Unity.Model.Attributes
{
    /// <summary>
    /// Gives attributes whose values are read when a report is made.
    /// </summary>
    public interface IDynamicAttributeProvider
    {
        void GetAttributes(IDictionary<string, string> attributes);
    }
}
