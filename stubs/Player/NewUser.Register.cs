// The registering player's flow (--new-user register): a new trial reaches the realm, opens Register from the
// game menu and types into the registration panel: a confirm e-mail that differs, then a password too
// short (each time the panel's message is read and closed), then a good e-mail and password, which register
// and link the trial. Then the player logs out from the game menu, taps Log In on the start panel, logs in
// with a wrong password (the message is read and closed), logs in with the right one, sees the realm and
// exits the game. Typing sets the input's value, as the keyboard does.
using System;
using UnityEngine;

namespace KingdomsPlayer
{
	public partial class NewUser
	{
		const string Email = "lord@example.com";
		const string Password = "longenough";

		void AddRegisterTaps()
		{
			AddTrialTaps();
			Add("see the realm", SeeRealm);
			Add("open the game menu", OpenGameMenu);
			Add("tap Register", () => Click("GameMenuNode", "0Register"));
			Add("register with a confirm e-mail that differs", () => Register(Email, "other@example.com", Password));
			Add("read the message and close it", () => CloseMessage("MessageBox"));
			Add("register with a short password", () => Register(Email, Email, "short"));
			Add("read the message and close it", () => CloseMessage("MessageBox"));
			Add("register", () => Register(Email, Email, Password));
			Add("see the registration panel close", () => IsShown("RegistrationNode") ? null : () => { });
			Add("open the game menu", OpenGameMenu);
			Add("log out", () => Click("GameMenuNode", "5LogOut"));
			Add("tap Log In", () => Click("StartGameNode", "LoginButton"));
			Add("log in with a wrong password", () => LogIn(Email, "wrongpassword"));
			Add("read the message and close it", () => CloseMessage("MessageBoxNode"));
			Add("log in", () => LogIn(Email, Password));
			Add("see the realm", SeeRealm);
			AddExitGameTaps();
		}

		/// <summary>Types into the new account's fields and taps its Register button.</summary>
		static Action Register(string email, string confirmEmail, string password)
		{
			Action tap = Click("NewAccount", "RegisterButton");
			if (tap == null) return null;
			return () =>
			{
				Type("NewAccount", "EmailInput", email);
				Type("NewAccount", "ConfirmEmailInput", confirmEmail);
				Type("NewAccount", "PasswordInput", password);
				tap();
			};
		}

		/// <summary>Types into the login panel's fields and taps its Log In button (the start panel's is hidden).</summary>
		static Action LogIn(string email, string password)
		{
			Action tap = IsShown("StartGameNode") ? null : Click("LoginButton");
			if (tap == null) return null;
			return () =>
			{
				Type(null, "UserNameInput", email);
				Type(null, "PasswordInput", password);
				tap();
			};
		}

		/// <summary>Reads the shown message box of this name (its message into the log) and taps its OK.</summary>
		static Action CloseMessage(string box)
		{
			Action tap = Click(box, "OKButton");
			if (tap == null) return null;
			return () =>
			{
				foreach (UILabel label in FindObjectsOfType<UILabel>())
					if (label.name == "MessageLabel" && label.gameObject.activeInHierarchy && HasAncestor(label.transform, box))
						Debug.Log("[NewUser] the message reads: " + label.text);
				tap();
			};
		}

		/// <summary>Sets the value of the active input of this name (under an object of the parent name, if given).</summary>
		static void Type(string parent, string name, string text)
		{
			foreach (UIInput input in FindObjectsOfType<UIInput>())
				if (input.gameObject.activeInHierarchy && input.name == name && (parent == null || HasAncestor(input.transform, parent)))
					input.value = text;
		}
	}
}
