// Stand-in for the app store's in-app purchase service that the full-version check asks. It
// answers "not bought" and "not paid"; only a test's own call to SetPaid changes that.
public static class AppStore
{
	static bool s_Paid;

	/// <summary>For tests only: makes the store report the product as paid and bought.</summary>
	public static void SetPaid(bool paid) { s_Paid = paid; }

	public static bool IsBought(string productId) { return s_Paid; }

	/// <summary>Asks the store to sell the product; true when it was paid.</summary>
	public static bool Purchase(string productId) { return s_Paid; }
}
