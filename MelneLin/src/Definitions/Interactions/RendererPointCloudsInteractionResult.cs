/*
 * Interaction result carrying point clouds to render and a cancellation token. The parameterless
 * form marks failure.
 */
using System.Collections.Generic;
using System.Threading;
using SolbeRio.Definitions.Graphics;

namespace MelneLin.Definitions.Interactions
{
    public class RendererPointCloudsInteractionResult : BaseInteractionResult
    {
        public RendererPointCloudsInteractionResult(IEnumerable<PointCloud> pointCloudsCollection, CancellationToken token)
        : base(true)
        {
            PointCloudsCollection = pointCloudsCollection;
            Token = token;
        }

        /// <summary>
        /// In the failure form PointCloudsCollection stays null and Token keeps its default, so
        /// readers must check IsSuccess before enumerating.
        /// </summary>
        public RendererPointCloudsInteractionResult() : base(false)
        {
        }
        
        public IEnumerable<PointCloud> PointCloudsCollection { get; }
        public CancellationToken Token { get; }
    }
}
