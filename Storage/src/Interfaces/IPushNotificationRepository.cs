/*
 * Notification repository contract that adds a query for notifications not yet marked seen.
 */
using System.Collections.Generic;
using Storage.Definitions.Entities;

namespace Storage.Interfaces;

public interface IPushNotificationRepository : IBaseRepository<PushNotificationEntity>
{
	IEnumerable<PushNotificationEntity> GetUnseenNotifications();
}
