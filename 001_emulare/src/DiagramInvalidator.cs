/*
 * Broadcasts repaint requests for a component through one static event, so a listener can redraw
 * without holding a reference to the component's owner.
 */
using System;

namespace emulare
{
    public class DiagramInvalidator
    {
        public static event EventHandler<RepaintEventArgs> Repainter;

        /// <summary>
        /// Does nothing when nothing is subscribed; the sender is always null, so handlers must
        /// read the component from the arguments.
        /// </summary>
        public static void Repaint(IElectronicComponent Component)
        {
            if (Repainter != null)
            {
                Repainter(null, new RepaintEventArgs(Component));
            }

        }
    }

    public class RepaintEventArgs : EventArgs
    {
        IElectronicComponent _component;


        public IElectronicComponent Component
        {
            get { return _component; }
            private set { _component = value; }
        }

        public RepaintEventArgs(IElectronicComponent Component)
        {
            this.Component = Component;
        }

    }
}
