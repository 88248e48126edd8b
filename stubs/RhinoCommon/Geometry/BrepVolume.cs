// Stand-in for Rhino: Brep.GetVolume, which Rhino3dm lacks. The volume is the divergence theorem's
// V = 1/3 * sum over faces of the integral of p.n dA, each face integrated over its trimmed parameter
// domain by Green's theorem (a line integral around the face's trim loops), with Gauss-Legendre
// quadrature in place of Rhino's exact mass properties.
using System;

namespace Rhino.Geometry
{
    public static class BrepVolumeExtensions
    {
        static readonly double[] GaussX = { -0.9061798459386640, -0.5384693101056831, 0.0, 0.5384693101056831, 0.9061798459386640 };
        static readonly double[] GaussW = { 0.2369268850561891, 0.4786286704993665, 0.5688888888888889, 0.4786286704993665, 0.2369268850561891 };
        const int Pieces = 16;

        extension(Brep brep)
        {
            /// <summary>The enclosed volume of a closed brep (its absolute value, whatever the faces' orientation).</summary>
            public double GetVolume()
            {
                double total = 0;
                foreach (BrepFace face in brep.Faces)
                {
                    double sign = face.OrientationIsReversed ? -1 : 1;
                    double u0 = face.Domain(0).Min;
                    // Green: the integral of f over the trimmed domain = loop integral of G dv, G(u, v) = integral of f from u0 to u.
                    foreach (BrepLoop loop in face.Loops)
                        foreach (BrepTrim trim in loop.Trims)
                            total += sign * Integrate(trim.Domain, t =>
                            {
                                var d = trim.DerivativeAt(t, 1);
                                if (d == null || d.Length < 2 || Math.Abs(d[1].Y) < 1e-300) return 0;
                                double u = d[0].X, v = d[0].Y;
                                return Integrate(new Interval(u0, u), s => Integrand(face, s, v)) * d[1].Y;
                            });
                }
                return Math.Abs(total) / 3.0;
            }
        }

        /// <summary>p . (Su x Sv) at (u, v).</summary>
        static double Integrand(Surface srf, double u, double v)
        {
            if (!srf.Evaluate(u, v, 1, out Point3d p, out Vector3d[] d) || d == null || d.Length < 2) return 0;
            return new Vector3d(p) * Vector3d.CrossProduct(d[0], d[1]);
        }

        /// <summary>Composite 5-point Gauss-Legendre quadrature over the interval.</summary>
        static double Integrate(Interval range, Func<double, double> f)
        {
            double sum = 0, h = range.Length / Pieces;
            if (h == 0) return 0;
            for (int i = 0; i < Pieces; i++)
            {
                double mid = range.T0 + (i + 0.5) * h;
                for (int k = 0; k < GaussX.Length; k++) sum += GaussW[k] * f(mid + 0.5 * h * GaussX[k]);
            }
            return sum * 0.5 * h;
        }
    }
}
