// Stand-in for the GuiLabs.Undo undo/redo library: a small working replacement with the members
// that MMUndoManager calls (record, transactions, undo, redo).
using System;
using System.Collections.Generic;

namespace GuiLabs.Undo
{
    public interface IAction
    {
        void Execute();
        void UnExecute();
    }

    public abstract class AbstractAction : IAction
    {
        public abstract void Execute();
        public abstract void UnExecute();
    }

    /// <summary>
    /// An undo step made of the delegates it is given.
    /// </summary>
    public class CallMethodAction : AbstractAction
    {
        private readonly Action execute;
        private readonly Action unexecute;

        public CallMethodAction(Action execute, Action unexecute)
        {
            this.execute = execute;
            this.unexecute = unexecute;
        }

        public override void Execute()
        {
            execute?.Invoke();
        }

        public override void UnExecute()
        {
            unexecute?.Invoke();
        }
    }

    /// <summary>
    /// The actions recorded while it is open; undone and redone as one step.
    /// </summary>
    public class Transaction : AbstractAction, IDisposable
    {
        private readonly ActionManager manager;
        internal readonly List<IAction> Actions = new List<IAction>();

        internal Transaction(ActionManager manager)
        {
            this.manager = manager;
        }

        public override void Execute()
        {
            foreach (IAction action in Actions)
            {
                action.Execute();
            }
        }

        public override void UnExecute()
        {
            for (int i = Actions.Count - 1; i >= 0; i--)
            {
                Actions[i].UnExecute();
            }
        }

        public void Dispose()
        {
            manager.CommitTransaction();
        }
    }

    public class ActionManager
    {
        private readonly Stack<IAction> undoStack = new Stack<IAction>();
        private readonly Stack<IAction> redoStack = new Stack<IAction>();
        private Transaction openTransaction;
        private int transactionDepth;

        public bool CanUndo
        {
            get { return undoStack.Count > 0; }
        }

        public bool CanRedo
        {
            get { return redoStack.Count > 0; }
        }

        /// <summary>
        /// Runs the action, then keeps it as an undo step (or in the open transaction).
        /// A new step drops what could be redone.
        /// </summary>
        public void RecordAction(IAction action)
        {
            action.Execute();
            if (openTransaction != null)
            {
                openTransaction.Actions.Add(action);
            }
            else
            {
                undoStack.Push(action);
            }
            redoStack.Clear();
        }

        /// <summary>
        /// Transactions nest: only the outermost commit makes the step.
        /// </summary>
        public Transaction CreateTransaction()
        {
            if (transactionDepth++ == 0)
            {
                openTransaction = new Transaction(this);
            }
            return openTransaction;
        }

        public void CommitTransaction()
        {
            if (transactionDepth == 0 || --transactionDepth > 0)
            {
                return;
            }
            Transaction transaction = openTransaction;
            openTransaction = null;
            if (transaction.Actions.Count > 0)
            {
                undoStack.Push(transaction);
            }
        }

        public void Undo()
        {
            if (!CanUndo)
            {
                return;
            }
            IAction action = undoStack.Pop();
            action.UnExecute();
            redoStack.Push(action);
        }

        public void Redo()
        {
            if (!CanRedo)
            {
                return;
            }
            IAction action = redoStack.Pop();
            action.Execute();
            undoStack.Push(action);
        }
    }
}
