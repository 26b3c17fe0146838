/*
 * Names the pickup stages that a V2 ClosureOrderState may hold; only these names match, not
 * numbers.
 */
namespace Plugin.AutoClosing.App.Models.Enums
{
    public enum DeliveryPickUpEnum
    {
        New,
        CookingStarted,
        CookingCompleted
    }
}
