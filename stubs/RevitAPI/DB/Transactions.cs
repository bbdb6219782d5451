// Stand-in for Revit's API (RevitAPI.dll): transactions and sub-transactions over the document's
// undo log. Model changes (Parameter.Set, SetEntity, DeleteEntity, EraseSchemaAndAllEntities,
// SetElementOverrides, SetSectionBox) need an open Transaction and are undone by RollBack or by
// disposing a started, uncommitted (sub-)transaction.

using System;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// A transaction on a document: one at a time per document. Start marks the undo log; Commit
    /// keeps the changes; RollBack (or Dispose while started) undoes every change since Start,
    /// including those of sub-transactions. Dispose of a transaction that was never started or has
    /// ended does nothing.
    /// </summary>
    public class Transaction : IDisposable
    {
        private readonly Document document;
        private TransactionStatus status = TransactionStatus.Uninitialized;

        public Transaction(Document document)
            : this(document, null)
        {
        }

        public Transaction(Document document, string name)
        {
            this.document = document ?? throw new ArgumentNullException(nameof(document));
        }

        public TransactionStatus Start()
        {
            if (status == TransactionStatus.Started)
            {
                throw new InvalidOperationException("The transaction has already been started.");
            }
            if (document.OpenTransaction is not null)
            {
                throw new InvalidOperationException("Another transaction is already open in the document.");
            }
            document.OpenTransaction = this;
            document.ClearUndoLog();
            status = TransactionStatus.Started;
            return status;
        }

        public TransactionStatus Start(string transactionName)
        {
            return Start();
        }

        /// <summary>Keeps the changes; throws when not started or while a sub-transaction is open.</summary>
        public TransactionStatus Commit()
        {
            if (status != TransactionStatus.Started)
            {
                throw new InvalidOperationException("The transaction has not been started.");
            }
            if (document.OpenSubTransactions.Count > 0)
            {
                throw new InvalidOperationException("A sub-transaction is still open.");
            }
            document.ClearUndoLog();
            document.OpenTransaction = null;
            status = TransactionStatus.Committed;
            return status;
        }

        /// <summary>Undoes every change since Start (open sub-transactions end as rolled back).</summary>
        public TransactionStatus RollBack()
        {
            if (status != TransactionStatus.Started)
            {
                throw new InvalidOperationException("The transaction has not been started.");
            }
            foreach (SubTransaction subTransaction in document.OpenSubTransactions.ToArray())
            {
                subTransaction.MarkRolledBack();
            }
            document.OpenSubTransactions.Clear();
            document.UndoTo(0);
            document.OpenTransaction = null;
            status = TransactionStatus.RolledBack;
            return status;
        }

        public void Dispose()
        {
            if (status == TransactionStatus.Started)
            {
                RollBack();
            }
        }
    }

    /// <summary>
    /// A sub-transaction inside an open Transaction. Commit hands its changes to the enclosing
    /// (sub-)transaction; Dispose while started undoes only its own changes.
    /// </summary>
    public class SubTransaction : IDisposable
    {
        private readonly Document document;
        private TransactionStatus status = TransactionStatus.Uninitialized;
        private int mark;

        public SubTransaction(Document document)
        {
            this.document = document ?? throw new ArgumentNullException(nameof(document));
        }

        public TransactionStatus Start()
        {
            if (status == TransactionStatus.Started)
            {
                throw new InvalidOperationException("The sub-transaction has already been started.");
            }
            if (document.OpenTransaction is null)
            {
                throw new InvalidOperationException("A sub-transaction can only be started inside an open transaction.");
            }
            mark = document.UndoLogCount;
            document.OpenSubTransactions.Add(this);
            status = TransactionStatus.Started;
            return status;
        }

        public TransactionStatus Commit()
        {
            EnsureInnermost();
            document.OpenSubTransactions.Remove(this);
            status = TransactionStatus.Committed;
            return status;
        }

        public void Dispose()
        {
            if (status == TransactionStatus.Started)
            {
                EnsureInnermost();
                document.UndoTo(mark);
                document.OpenSubTransactions.Remove(this);
                status = TransactionStatus.RolledBack;
            }
        }

        internal void MarkRolledBack()
        {
            status = TransactionStatus.RolledBack;
        }

        private void EnsureInnermost()
        {
            if (status != TransactionStatus.Started)
            {
                throw new InvalidOperationException("The sub-transaction has not been started.");
            }
            if (document.OpenSubTransactions.Count == 0 || document.OpenSubTransactions[document.OpenSubTransactions.Count - 1] != this)
            {
                throw new InvalidOperationException("An inner sub-transaction is still open.");
            }
        }
    }

    public enum TransactionStatus
    {
        Uninitialized = 0,
        Started = 1,
        RolledBack = 2,
        Committed = 3,
    }
}
