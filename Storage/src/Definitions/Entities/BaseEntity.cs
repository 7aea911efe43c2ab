/*
 * Shared key and timestamps. Repositories stamp CreatedAt on insert and UpdatedAt on update.
 */
using System;

namespace Storage.Definitions.Entities;

public abstract class BaseEntity
{
	public int Id { get; set; }

	public DateTimeOffset CreatedAt { get; set; }

	public DateTimeOffset? UpdatedAt { get; set; }
}
