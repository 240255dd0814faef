using FenbeRex.BelveRex;

namespace FenbeRex.ZendaNex.TransactionFileHelper
{
    /// <summary>
    /// This class crates a transaction file instance
    /// </summary>
    public class TransactionFileFactory
        
    {
        /// <summary>
        /// Ctor
        /// </summary>
        public TransactionFileFactory()
        {
        }

        /// <summary>
        /// This function creates and returns a reference to a transaction file instance
        /// </summary>
        /// <returns>reference to a TransactionFile object</returns>
        public virtual  ITransactionFileInterface CreateInstance() 
        {

            //return a reference to the object
            return CSingleton<TransactionFileHelper>.CreateInstance();
        }
    }
}
