/*
 * Confirmation initialiser that uses its own parameterless confirm and cancel delegate types
 * instead of button click callbacks. It passes itself to SimpleConfirmationPanel.Setup, which
 * receives the title, message and both delegates through it.
 */
namespace KingdomsClient
{
    public class SimpleConfirmationPanelInitialiser : GamePanelInitialiser
    {
        /// <summary>
        /// Both delegate types take no arguments and return nothing, so any parameterless void
        /// method or lambda can be passed.
        /// </summary>
        public delegate void ConfirmDelegate();
        public delegate void CancelDelegate();

        public string Title
        {
            get;
            private set;
        }

        public string Message
        {
            get;
            private set;
        }

        public ConfirmDelegate OnConfirmed
        {
            get;
            private set;
        }

        public CancelDelegate OnCancelled
        {
            get;
            private set;
        }

        /// <summary>
        /// The setters are private, so all four values stay fixed after construction.
        /// </summary>
        public SimpleConfirmationPanelInitialiser(string title, string message, ConfirmDelegate confirmDelegate, CancelDelegate cancelDelegate)
        {
            Title = title;
            Message = message;
            OnConfirmed = confirmDelegate;
            OnCancelled = cancelDelegate;
        }

        public override bool Initialise(GamePanel panel)
        {
            (panel as SimpleConfirmationPanel).Setup(this);
            return true;
        }
    }
}
