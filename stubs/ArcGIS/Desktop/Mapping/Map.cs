// Stand-in for the ArcGIS Pro SDK (ArcGIS.Desktop.Mapping): the map, its layers and its selection.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ArcGIS.Core.CIM;
using ArcGIS.Core.Data;
using ArcGIS.Core.Geometry;
using ArcGIS.Desktop.Framework;
using ArcGIS.Desktop.Mapping.Events;

namespace ArcGIS.Desktop.Mapping
{
    /// <summary>
    /// A map: a spatial reference, layers and a selection.
    /// </summary>
    public class Map
    {
        private readonly List<Layer> _layers = new List<Layer>();
        private Dictionary<MapMember, List<long>> _selection = new Dictionary<MapMember, List<long>>();

        /// <summary>Stand-in only: an empty map in Web Mercator.</summary>
        public Map(string name)
        {
            Name = name;
        }

        /// <summary>Stand-in only: raised after a layer was added.</summary>
        public event EventHandler<Layer> LayerAdded;

        public string Name { get; }

        public SpatialReference SpatialReference { get; } = SpatialReferences.WebMercator;

        public IReadOnlyList<Layer> Layers
        {
            get
            {
                lock (_layers)
                {
                    return _layers.ToList();
                }
            }
        }

        /// <summary>All layers; the stand-in has no group layers, so this is Layers.</summary>
        public IReadOnlyList<Layer> GetLayersAsFlattenedList() => Layers;

        /// <summary>The selected object ids per layer (a copy).</summary>
        public Dictionary<MapMember, List<long>> GetSelection()
        {
            lock (_layers)
            {
                return _selection.ToDictionary(entry => entry.Key, entry => entry.Value.ToList());
            }
        }

        /// <summary>Stand-in only: adds the layer on top.</summary>
        public void AddLayer(Layer layer)
        {
            lock (_layers)
            {
                _layers.Add(layer);
            }

            LayerAdded?.Invoke(this, layer);
        }

        /// <summary>
        /// Stand-in only: replaces the selection with these features of these layers and broadcasts
        /// MapSelectionChangedEvent.
        /// </summary>
        public void SetSelection(Dictionary<MapMember, List<long>> selection)
        {
            lock (_layers)
            {
                _selection = selection.ToDictionary(entry => entry.Key, entry => entry.Value.ToList());
            }

            FrameworkApplication.EventAggregator.GetEvent<MapSelectionChangedEvent>()
                .Broadcast(new MapSelectionChangedEventArgs(this));
        }
    }

    /// <summary>
    /// Base of what a map holds.
    /// </summary>
    public abstract class MapMember
    {
        protected MapMember(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    /// <summary>
    /// Base of the layers.
    /// </summary>
    public abstract class Layer : MapMember
    {
        private readonly SpatialReference _spatialReference;

        protected Layer(string name, SpatialReference spatialReference) : base(name)
        {
            _spatialReference = spatialReference;
        }

        /// <summary>Settable in the stand-in.</summary>
        public bool IsVisible { get; set; } = true;

        public SpatialReference GetSpatialReference() => _spatialReference;
    }

    /// <summary>
    /// A layer of in-memory features drawn with one renderer.
    /// </summary>
    public class FeatureLayer : Layer
    {
        private readonly List<Feature> _features = new List<Feature>();
        private readonly CIMRenderer _renderer;

        /// <summary>Stand-in only: an empty layer whose features are stored in this reference.</summary>
        public FeatureLayer(string name, SpatialReference spatialReference, CIMRenderer renderer)
            : base(name, spatialReference)
        {
            _renderer = renderer;
        }

        public CIMRenderer GetRenderer() => _renderer;

        /// <summary>
        /// Stand-in only: stores the shape (projected into the layer's reference) and returns its
        /// new object id, counting from 1.
        /// </summary>
        public long AddFeature(ArcGIS.Core.Geometry.Geometry shape)
        {
            shape = GeometryEngine.Instance.Project(shape, GetSpatialReference());
            lock (_features)
            {
                long objectId = _features.Count + 1;
                _features.Add(new Feature(objectId, shape));
                return objectId;
            }
        }

        /// <summary>
        /// The features that pass the filter: with a spatial filter, those whose extent intersects
        /// the filter geometry's extent (both in the layer's reference).
        /// </summary>
        public RowCursor Search(QueryFilter queryFilter)
        {
            List<Feature> features;
            lock (_features)
            {
                features = _features.ToList();
            }

            var filterGeometry = (queryFilter as SpatialQueryFilter)?.FilterGeometry;
            if (filterGeometry != null)
            {
                var area = GeometryEngine.Instance.Project(filterGeometry, GetSpatialReference()).Extent;
                features = features.Where(f => area != null && f.GetShape().Extent.Intersects(area)).ToList();
            }

            return new RowCursor(features.Select(f => new Feature(f.GetObjectID(), f.GetShape())));
        }
    }

    /// <summary>
    /// A layer showing a raster file.
    /// </summary>
    public class RasterLayer : Layer
    {
        internal RasterLayer(string name, string path) : base(name, null)
        {
            Path = path;
        }

        /// <summary>The raster file.</summary>
        public string Path { get; }
    }

    /// <summary>
    /// Creates layers from data.
    /// </summary>
    public sealed class LayerFactory
    {
        private LayerFactory()
        {
        }

        public static LayerFactory Instance { get; } = new LayerFactory();

        /// <summary>
        /// Adds a raster layer for the file to the map; throws when the file does not exist.
        /// </summary>
        public Layer CreateLayer(Uri dataUri, Map map)
        {
            // A "file:////dir/file" URI reads as a UNC path with host "dir"; on Linux that is /dir/file.
            string path = new[] { dataUri.LocalPath, "/" + dataUri.Host + Uri.UnescapeDataString(dataUri.AbsolutePath) }
                .FirstOrDefault(File.Exists)
                ?? throw new FileNotFoundException("No data at " + dataUri, dataUri.LocalPath);

            var layer = new RasterLayer(System.IO.Path.GetFileName(path), path);
            map.AddLayer(layer);
            return layer;
        }
    }
}
