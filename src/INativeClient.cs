namespace Zenvavia.Unity.Runtime.Native.Base
{
    /// <summary>
    /// A client that reports crashes of native code.
    /// </summary>
    internal interface INativeClient
    {
        void SetAttribute(string key, string value);

        void Disable();

        void Update(float time);

        void PauseAnrThread(bool stopAnr);
    }
}
