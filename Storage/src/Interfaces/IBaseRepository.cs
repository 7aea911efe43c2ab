/*
 * Generic create, read, update and delete contract for BaseEntity types. Filters and updates are
 * expression trees, so the store can evaluate them itself.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Storage.Definitions.Entities;

namespace Storage.Interfaces;

public interface IBaseRepository<TEntity>
	where TEntity : BaseEntity
{
	int                    Insert(TEntity             entity);
	/// <summary>
	/// Leaving predicate null returns every entity.
	/// </summary>
	IEnumerable<TEntity>   Get(Expression<Func<TEntity, bool>> predicate = null);
	bool                   Update(TEntity             entity);
	int                    UpdateMany(Expression<Func<TEntity, TEntity>> extend, Expression<Func<TEntity, bool>> predicate);
	/// <summary>
	/// Returns true only when an entity with that id was removed.
	/// </summary>
	bool                   Delete(int     id);
	int                    DeleteMany(Expression<Func<TEntity, bool>> predicate);
	int                    DeleteAll();
}
