namespace NorteNix.Common
{
    using System.ComponentModel;

    /// <summary>
    /// Indicates that an endever is running. Use as a model for pages.
    /// </summary>
    public interface IAsyncModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Indicates if an action (synchronous or not) is in progress. Is practically 
        /// true when asynchronous actions are running. 
        /// </summary>
        bool IsBusy { get; }
    }
}
