// Stand-in for Tensorflow.NET (not served for net48). The face detector is not rebuilt:
// Session.LoadFromSavedModel loads nothing and every sess.run answers "no detections",
// so the Smart Detection tab runs through its frames and finds no faces.
using System.Linq;
using NumSharp;

namespace Tensorflow
{
    public static class Binding
    {
        public static readonly TensorflowApi tf = new TensorflowApi();
    }

    public class TensorflowApi
    {
        public CompatApi compat { get; } = new CompatApi();
    }

    public class CompatApi
    {
        public CompatV1Api v1 { get; } = new CompatV1Api();
    }

    public class CompatV1Api
    {
        public void disable_eager_execution()
        {
        }
    }

    public class Session
    {
        public Graph graph { get; } = new Graph();

        public static Session LoadFromSavedModel(string path)
        {
            return new Session();
        }

        /// <summary>
        /// One result per fetch, in the caller's order [num_detections, boxes, ...]:
        /// num_detections is [0], boxes is an empty (1, 0, 4) array, the rest are empty (1, 0) arrays.
        /// </summary>
        public NDArray[] run(Tensor[] fetches, params FeedItem[] feed_dict)
        {
            return fetches.Select((fetch, i) =>
                i == 0 ? new NDArray(new float[] { 0 }, 1)
                : i == 1 ? new NDArray(new float[0], 1, 0, 4)
                : new NDArray(new float[0], 1, 0)).ToArray();
        }
    }

    public class Graph
    {
        public Graph as_default()
        {
            return this;
        }

        public Operation OperationByName(string name)
        {
            return new Operation();
        }
    }

    public class Operation
    {
        // The callers read outputs up to index 5.
        public Tensor[] outputs { get; } = Enumerable.Range(0, 6).Select(i => new Tensor()).ToArray();

        internal Operation()
        {
        }
    }

    public class Tensor
    {
        internal Tensor()
        {
        }
    }

    public class FeedItem
    {
        public FeedItem(Tensor key, NDArray value)
        {
        }
    }
}
