using System;

namespace Zenvavia.Unity.Model
{
    /// <summary>
    /// Thrown when crash reporting is asked for without a usable submission URL.
    /// </summary>
    public class MissingSubmissionUrlException : Exception
    {
        public MissingSubmissionUrlException() : base("The submission URL is missing or invalid.")
        {
        }
    }
}
