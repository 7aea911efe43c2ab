/*
 * Notification record with text fields, type and payload strings, and a seen flag that starts
 * false.
 */
namespace Storage.Definitions.Entities;

public class PushNotificationEntity : BaseEntity
{
	public string? Title { get; set; }

	public string? Body { get; set; }

	public string? BigBody { get; set; }

	public string? Type { get; set; }

	public string? Payload { get; set; }

	public bool IsSeen { get; set; } = false;
}
