/*
 * Carries the outcome of a shop purchase and converts it to and from a comma-separated string. A
 * null result is "x"; otherwise the string is "v" followed by amount, item index, success flag,
 * shop type name and message name.
 */
using System;

public class ShopTransactionResult
{
	const string Comma = ",";
	public int Amount;
	public int ItemIndex;
	public bool Succeeded;
	public ShopType ShopType;
	public LocalizedStringID Message;

	public ShopTransactionResult() {}

	public ShopTransactionResult(bool succeeded, int amount, int itemIndex, ShopType shopType, LocalizedStringID message = LocalizedStringID.None)
	{
		Amount = amount;
		ItemIndex = itemIndex;
		Succeeded = succeeded;
		ShopType = shopType;
		Message = message;
	}

	public static string Serialize(ShopTransactionResult o)
	{
		if (o == null)
		{
			return "x";
		}

		string data = "v,";
		data += o.Amount + Comma;
		data += o.ItemIndex + Comma;
		data += o.Succeeded + Comma;
		data += o.ShopType + Comma;
		data += o.Message + Comma;

		// Drops the final comma left after the last field.
		return data.Substring(0, data.Length - 1);
	}

	public static ShopTransactionResult Deserialize(string s)
	{
		string[] data = s.Trim().Split(',');
		int i = 0;
		// Trim strips only the ends of the string; parsing starts at token 0.
		return Deserialize(data, ref i);
	}

	/// <summary>
	/// Reads six tokens starting at i and leaves i just past them, so a result can sit inside a
	/// longer token array.
	/// </summary>
	public static ShopTransactionResult Deserialize(string[] words, ref int i)
	{
		// The first token is checked for the null marker; any other token, normally "v", is
		// skipped by the i++.
		if (words[i++] == "x")
		{
			return null;
		}

		var id = new ShopTransactionResult();
		id.Amount = int.Parse(words[i++]);
		id.ItemIndex = int.Parse(words[i++]);
		// bool.Parse accepts the True/False text that Serialize writes.
		id.Succeeded = bool.Parse(words[i++]);
		id.ShopType = (ShopType)Enum.Parse(typeof(ShopType), words[i++]);
		id.Message = (LocalizedStringID)Enum.Parse(typeof(LocalizedStringID), words[i++]);

		return id;
	}
}
