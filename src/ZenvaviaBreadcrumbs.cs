namespace Zenvavia.Unity.Model.Breadcrumbs
{
    /// <summary>
    /// The breadcrumbs handed to the native client.
    /// </summary>
    public class ZenvaviaBreadcrumbs
    {
    }
}
