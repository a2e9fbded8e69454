using System;
using System.ComponentModel;
using System.Windows.Input;

namespace Home.Common
{
    /// <summary>
    /// Base des view models : notification des changements, curseur et demandes d'affichage du voile gris
    /// </summary>
    public abstract class BaseViewModel : INotifyPropertyChanged
    {
        #region Fields

        private Cursor _myCursor = Cursors.Arrow;

        #endregion

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Demande d'affichage du voile gris
        /// </summary>
        public event EventHandler<MyEventArgs> GrayVeilVisibleAsked;

        /// <summary>
        /// Demande de masquage du voile gris
        /// </summary>
        public event EventHandler<MyEventArgs> GrayVeilHiddenAsked;

        #endregion

        #region Properties

        /// <summary>
        /// Curseur de la vue
        /// </summary>
        public Cursor MyCursor
        {
            get { return this._myCursor; }
            set
            {
                this._myCursor = value;
                this.OnPropertyChanged("MyCursor");
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Notifie le changement d'une propriété
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Demande l'affichage du voile gris
        /// </summary>
        protected void GrayVeilVisible()
        {
            EventHandler<MyEventArgs> handler = this.GrayVeilVisibleAsked;
            if (handler != null)
            {
                handler(this, new MyEventArgs());
            }
        }

        /// <summary>
        /// Demande le masquage du voile gris
        /// </summary>
        protected void GrayVeilHidden()
        {
            EventHandler<MyEventArgs> handler = this.GrayVeilHiddenAsked;
            if (handler != null)
            {
                handler(this, new MyEventArgs());
            }
        }

        #endregion
    }
}
