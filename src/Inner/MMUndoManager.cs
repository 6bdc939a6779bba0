/*
 * Wraps a GuiLabs.Undo ActionManager to provide undo and redo of paired do/undo delegates.
 * RunAndRegisterUndoAction records a single operation and also sends an UndoAction notification.
 * Several recorded actions can be grouped into one undo step with runActionInUndoTransaction, or
 * with matched beginTransaction and endTransaction calls.
 */
using System;
using System.Windows.Forms;
using GuiLabs.Undo;
using System.ComponentModel.Design;

namespace PririRo.Inner
{
    class MMUndoManager
    {
        ActionManager actionManager;
        /// <summary>
        /// Holds the notifier for the most recent registered action.
        /// </summary>
        Notifier _notifier;

        public MMUndoManager()
        {
            this.actionManager = new ActionManager();
        }

        public void RunAndRegisterUndoAction(Action action, Action undoAction)
        {
            CallMethodAction callMethodAction = new CallMethodAction(action, undoAction);

            this.actionManager.RecordAction(callMethodAction);

            // The previous notifier is destroyed before a new one is made, so at most one is kept
            // at a time; Undo and Redo send no notification.
            if (_notifier != null)
            {
                _notifier.Destory();
            }
            _notifier = new Notifier(this);
            _notifier.Send(NotifierSendType.UndoAction);
        }
        
        /// <summary>
        /// Actions recorded while action runs become one undo step. The transaction is committed
        /// even if action throws.
        /// </summary>
        public void runActionInUndoTransaction(Action action)
        {
            this.actionManager.CreateTransaction();
            try
            {
                action();
            }
            finally
            {
                this.actionManager.CommitTransaction();
            }
        }

        public void beginTransaction()
        {
            this.actionManager.CreateTransaction();
        }

        public void endTransaction()
        {
            this.actionManager.CommitTransaction();
        }

        public void Undo()
        {
            this.actionManager.Undo();
        }

        public void Redo()
        {
            this.actionManager.Redo();
        }

        public bool CanUndo()
        {
            return this.actionManager.CanUndo;
        }
        public bool CanRedo()
        {
            return this.actionManager.CanRedo;
        }
     }
}
