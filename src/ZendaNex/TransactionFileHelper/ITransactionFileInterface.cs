using System.Threading;

using FenbeRex.ZendaNex.NotificationData;
using FenbeRex.ZendaNex.Error;

namespace FenbeRex.ZendaNex.TransactionFileHelper
{
    /// <summary>
    /// background process transaction file - thread monitors files
    /// </summary>
    public interface ITransactionFileInterface
    {
        /// <summary>
        /// thread app reducing the open service call  aspect
        /// </summary>
        Error.Error TransactionFileManager(AutoResetEvent a_StopEvent, TransactionFileCommand a_TransactionFileCommand);
    }

    /// <summary>
    /// Carries upload progress as a percentage in a double.
    /// </summary>
    public delegate void UploadProgressDelegate(double a_ProgressPercent);
}
