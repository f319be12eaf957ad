// Stand-in for iTextSharp 5's text parser types (iTextSharp.text.pdf.parser), which no registry
// serves here: the strategy interface and the render info, baseline and vector that a PDF content
// parser hands to it. Whoever plays the parser's part builds them with the constructors below.
namespace iTextSharp.text.pdf.parser
{
    public interface ITextExtractionStrategy
    {
        void BeginTextBlock();
        void EndTextBlock();
        string GetResultantText();
        void RenderText(TextRenderInfo renderInfo);
        void RenderImage(ImageRenderInfo renderInfo);
    }

    public class ImageRenderInfo
    {
    }

    /// <summary>A run of text and the baseline it sits on.</summary>
    public class TextRenderInfo
    {
        private readonly string text_;
        private readonly LineSegment baseline_;

        public TextRenderInfo(string text, LineSegment baseline)
        {
            text_ = text;
            baseline_ = baseline;
        }

        public string GetText() { return text_; }
        public LineSegment GetBaseline() { return baseline_; }
    }

    public class LineSegment
    {
        private readonly Vector start_;
        private readonly Vector end_;

        public LineSegment(Vector start, Vector end)
        {
            start_ = start;
            end_ = end;
        }

        public Vector GetStartPoint() { return start_; }
        public Vector GetEndPoint() { return end_; }
    }

    /// <summary>A point or direction in three dimensions.</summary>
    public class Vector
    {
        private readonly float[] values_;

        public Vector(float x, float y, float z)
        {
            values_ = new[] { x, y, z };
        }

        public float this[int index] { get { return values_[index]; } }

        public Vector Subtract(Vector v)
        {
            return new Vector(this[0] - v[0], this[1] - v[1], this[2] - v[2]);
        }

        /// <summary>The cross product of this vector and v.</summary>
        public Vector Cross(Vector v)
        {
            return new Vector(
                this[1] * v[2] - this[2] * v[1],
                this[2] * v[0] - this[0] * v[2],
                this[0] * v[1] - this[1] * v[0]);
        }

        public float LengthSquared
        {
            get { return this[0] * this[0] + this[1] * this[1] + this[2] * this[2]; }
        }
    }
}
