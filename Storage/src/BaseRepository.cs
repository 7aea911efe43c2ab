/*
 * Generic LiteDB repository that every entity repository derives from. Each call gets the
 * collection for TEntity from the shared database and runs one operation on it. Insert stamps
 * CreatedAt and Update stamps UpdatedAt. Every write logs debug messages before and after the
 * operation.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using LiteDB;
using Microsoft.Extensions.Logging;
using Storage.Definitions.Entities;
using Storage.Interfaces;

namespace Storage;

public abstract class BaseRepository<TEntity> : IBaseRepository<TEntity>
	where TEntity : BaseEntity
{
	private readonly ILogger _logger;

	protected ILiteDatabase Db { get; }

	protected BaseRepository(ILiteDatabase db, ILogger logger)
	{
		Db      = db;
		_logger = logger;
	}

	public int Insert(TEntity entity)
	{
		// CreatedAt is stamped only when the caller left it unset, so a preset creation time is
		// kept.
		if (entity.CreatedAt == default)
			entity.CreatedAt = DateTimeOffset.Now;

		_logger.LogDebug($"Inserting {typeof(TEntity).Name}");
		var id = Db.GetCollection<TEntity>()
			.Insert(entity);
		_logger.LogDebug($"Successfully inserted with id {id}");

		// LiteDB returns the new id as a BsonValue. The int cast matches the int Id on BaseEntity.
		return (int)id;
	}

	public IEnumerable<TEntity> Get(Expression<Func<TEntity, bool>>? predicate = null)
	{
		// A null predicate returns the whole collection. Otherwise the expression is passed to
		// LiteDB as a filter.
		return predicate == null
			? Db.GetCollection<TEntity>()
				.FindAll()
			: Db.GetCollection<TEntity>()
				.Find(predicate);
	}

	public bool Update(TEntity entity)
	{
		// UpdatedAt is set before the write, so it is stored even if the update then reports
		// false.
		entity.UpdatedAt = DateTimeOffset.Now;

		_logger.LogDebug($"Updating {typeof(TEntity).Name} {entity.Id}");
		var result = Db.GetCollection<TEntity>()
			.Update(entity);
		// LiteDB's Update reports false when no document has the entity's Id.
		_logger.LogDebug($"{(result ? "Successful" : "Unsuccessful")} update");

		return result;
	}

	/// <summary>
	/// extend builds each matching entity's new values from its old ones. The returned count is the
	/// number LiteDB changed.
	/// </summary>
	public int UpdateMany(Expression<Func<TEntity, TEntity>> extend, Expression<Func<TEntity, bool>> predicate)
	{
		_logger.LogDebug("Updating");
		var countUpdated = Db.GetCollection<TEntity>()
			.UpdateMany(extend, predicate);
		_logger.LogDebug($"Updated {countUpdated} entities");

		return countUpdated;
	}

	public bool Delete(int id)
	{
		_logger.LogDebug($"Deleting {id}");
		var result = Db.GetCollection<TEntity>()
			.Delete(id);
		_logger.LogDebug($"{(result ? "Successful" : "Unsuccessful")} delete");

		return result;
	}

	public int DeleteMany(Expression<Func<TEntity, bool>> predicate)
	{
		_logger.LogDebug("Deleting many by predicate");
		var countDeleted = Db.GetCollection<TEntity>()
			.DeleteMany(predicate);
		_logger.LogDebug($"Deleted {countDeleted} entities");

		return countDeleted;
	}

	public int DeleteAll()
	{
		_logger.LogDebug("Deleting all entities");
		var countDeleted = Db.GetCollection<TEntity>()
			.DeleteAll();
		_logger.LogDebug($"Deleted {countDeleted} entities");

		return countDeleted;
	}
}
