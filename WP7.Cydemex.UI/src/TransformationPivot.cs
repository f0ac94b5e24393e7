/*
 * Holds a titled collection of Transformation items and can reorder them alphabetically by Title.
 */
using System.Collections.ObjectModel;
using System.Linq;

namespace WP7.Cydemex.UI
{
    public class TransformationPivot
    {
        private Collection<Transformation> _transformations;
        public TransformationPivot()
        {
            _transformations = new Collection<Transformation>();
        }

        public string Title { get; set; }

        public Collection<Transformation> Transformations
        {
            get { return _transformations; }
            set { _transformations = value; }
        }

        /// <summary>
        /// Builds a new collection sorted by Title and replaces the field. A collection obtained
        /// earlier through Transformations keeps its old order. Items with equal titles keep their
        /// relative order, because LINQ orderby is a stable sort.
        /// </summary>
        public void Order()
        {
            var ordered = from t in _transformations
                          orderby t.Title
                          select t;
            var transformations = new Collection<Transformation>();
            foreach (Transformation t in ordered)
            {
                transformations.Add(t);
            }
            _transformations = transformations;
        }
    }
}
