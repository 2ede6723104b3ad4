/// <summary>
/// The states of the store connection. Uninitialized comes first, so it is the enum's default
/// value.
/// </summary>
public enum BillingStateID
{
	Uninitialized,
	Ready,
	Error,
}
