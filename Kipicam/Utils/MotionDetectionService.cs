using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace Home.Utils
{
    /// <summary>
    /// Détection de mouvement : les images sont pixellisées en cellules dont la luminosité moyenne est comparée à
    /// celle d'un fond ; le fond se rapproche de l'image courante pas à pas pour absorber les changements durables.
    /// </summary>
    public class MotionDetectionService
    {
        #region Fields

        private readonly int _pixellateSize;
        private readonly int _refreshBackgroundLevel;
        private readonly int _refreshBackgroundLoopStep;
        private readonly int _triggerAlertThreshold;
        private readonly int _cellDifferenceThreshold;
        private readonly int[,] _background;
        private int _comparisonsCount;

        #endregion

        #region Constructor

        /// <param name="sensitivity">Sensibilité (0 à 100) : plus elle est haute, plus un faible écart de luminosité compte</param>
        /// <param name="pixellateSize">Taille en pixels des cellules comparées</param>
        /// <param name="refreshBackgroundLevel">Ecart de luminosité maximum rattrapé par le fond à chaque rafraichissement</param>
        /// <param name="refreshBackgroundLoopStep">Nombre de comparaisons entre deux rafraichissements du fond</param>
        /// <param name="background">Image du fond</param>
        /// <param name="triggerAlertThreshold">Niveau de mouvement (pourcentage de cellules changées) à partir duquel il y a mouvement</param>
        public MotionDetectionService(int sensitivity, int pixellateSize, int refreshBackgroundLevel, int refreshBackgroundLoopStep, Bitmap background, int triggerAlertThreshold)
        {
            this._pixellateSize = pixellateSize;
            this._refreshBackgroundLevel = refreshBackgroundLevel;
            this._refreshBackgroundLoopStep = refreshBackgroundLoopStep;
            this._triggerAlertThreshold = triggerAlertThreshold;
            this._cellDifferenceThreshold = Math.Max(4, (100 - sensitivity) * 64 / 100);
            this._background = this.pixellate(background);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Niveau de mouvement de la dernière comparaison : pourcentage des cellules changées
        /// </summary>
        public int MotionLevel { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Compare l'image au fond, marque en rouge les cellules changées et indique s'il y a mouvement
        /// </summary>
        public bool CompareToDetectMotion(ref Bitmap image)
        {
            int[,] cells = this.pixellate(image);
            int rows = cells.GetLength(0);
            int columns = cells.GetLength(1);
            int changedCells = 0;
            bool isBackgroundRefreshed = ++this._comparisonsCount % this._refreshBackgroundLoopStep == 0;

            using (Graphics graphics = Graphics.FromImage(image))
            using (Brush changedCellBrush = new SolidBrush(Color.FromArgb(96, Color.Red)))
            {
                for (int row = 0; row < rows; row++)
                {
                    for (int column = 0; column < columns; column++)
                    {
                        int difference = cells[row, column] - this._background[row, column];
                        if (Math.Abs(difference) > this._cellDifferenceThreshold)
                        {
                            changedCells++;
                            graphics.FillRectangle(changedCellBrush, column * this._pixellateSize, row * this._pixellateSize, this._pixellateSize, this._pixellateSize);
                        }
                        if (isBackgroundRefreshed)
                        {
                            this._background[row, column] += Math.Max(-this._refreshBackgroundLevel, Math.Min(this._refreshBackgroundLevel, difference));
                        }
                    }
                }
            }

            this.MotionLevel = changedCells * 100 / (rows * columns);
            return this.MotionLevel >= this._triggerAlertThreshold;
        }

        // Luminosité moyenne (0 à 255) de chaque cellule de l'image
        private int[,] pixellate(Bitmap image)
        {
            int rows = (image.Height + this._pixellateSize - 1) / this._pixellateSize;
            int columns = (image.Width + this._pixellateSize - 1) / this._pixellateSize;
            long[,] sums = new long[rows, columns];
            int[,] counts = new int[rows, columns];

            BitmapData data = image.LockBits(new Rectangle(0, 0, image.Width, image.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            byte[] pixels = new byte[data.Stride * image.Height];
            Marshal.Copy(data.Scan0, pixels, 0, pixels.Length);
            image.UnlockBits(data);

            for (int y = 0; y < image.Height; y++)
            {
                for (int x = 0; x < image.Width; x++)
                {
                    int offset = y * data.Stride + x * 4;
                    sums[y / this._pixellateSize, x / this._pixellateSize] += (pixels[offset] * 114 + pixels[offset + 1] * 587 + pixels[offset + 2] * 299) / 1000;
                    counts[y / this._pixellateSize, x / this._pixellateSize]++;
                }
            }

            int[,] cells = new int[rows, columns];
            for (int row = 0; row < rows; row++)
            {
                for (int column = 0; column < columns; column++)
                {
                    cells[row, column] = (int)(sums[row, column] / counts[row, column]);
                }
            }
            return cells;
        }

        #endregion
    }
}
