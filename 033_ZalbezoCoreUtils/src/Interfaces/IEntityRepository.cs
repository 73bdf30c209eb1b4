/*
 * Asynchronous get, add, update and remove for one entity type, which must be an IEntity class
 * with a parameterless constructor.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Zalbezo.CoreUtils.Interfaces
{
    public interface IEntityRepository<TEntity>
        where TEntity : class, IEntity, new()
    {
        /// <summary>
        /// exp is optional and defaults to null.
        /// </summary>
        Task<List<TEntity>> GetAllAsync(Expression<System.Func<TEntity, bool>> exp = null);
        Task<TEntity> GetAsync(Expression<System.Func<TEntity, bool>> exp);
        Task AddAsync(TEntity entity);
        Task UpdateAsync(TEntity entity);
        Task RemoveAsync(TEntity entity);
    }
}
