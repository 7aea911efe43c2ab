/*
 * LiteDB notification repository. All operations come from BaseRepository except the unseen query.
 */
using System.Collections.Generic;
using LiteDB;
using Microsoft.Extensions.Logging;
using Storage.Definitions.Entities;
using Storage.Interfaces;

namespace Storage;

public class PushNotificationRepository : BaseRepository<PushNotificationEntity>, IPushNotificationRepository
{
	public PushNotificationRepository(ILiteDatabase db, ILogger<PushNotificationRepository> logger) : base(db, logger)
	{
	}

	/// <summary>
	/// Filters on IsSeen being false through the shared Get path.
	/// </summary>
	public IEnumerable<PushNotificationEntity> GetUnseenNotifications() => Get(x => !x.IsSeen);
}
