/*
 * Base for confirmation initialisers that carry a title, message, button text and accept and
 * cancel callbacks. Subclasses add their own data and pass themselves to the panel's Setup.
 */
using UnityEngine;

namespace KingdomsClient
{
	public abstract class AdvanceConfirmationPanelInitialiser : GamePanelInitialiser
	{
		public string Title
		{
			get;
			protected set;
		}
		
		public string Message
		{
			get;
			protected set;
		}
		
		public string ButtonText
		{
			get;
			protected set;
		}
		
		public UIButtonClick.Clicked OnAccept
		{
			get;
			protected set;
		}
		
		public UIButtonClick.Clicked OnCancel
		{
			get;
			protected set;
		}
		
		/// <summary>
		/// The setters are protected, so these values stay as given here unless a subclass
		/// reassigns them.
		/// </summary>
		protected AdvanceConfirmationPanelInitialiser(string title, string message, string buttonText, UIButtonClick.Clicked onAccept, UIButtonClick.Clicked onCancel) : base()
		{
			Title = title;
			Message = message;
			ButtonText = buttonText;
			OnAccept = onAccept;
			OnCancel = onCancel;
		}
	}
}
