/*
 * Loads stored registration and QR code pairs from persistent storage and shows them one per page,
 * with up to five QR image views whose selected flags follow the current page. InicializarDatos
 * must run first: it fills Matriculas, sets the page count and selects the first entry.
 * PaginaSiguiente and PaginaAnterior then move a private zero-based index. SeleccionarMatricula
 * turns that index into the chosen entry, the 1-based PaginaActual, the selected QR flag and a
 * NumeroMatricula change notice.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ZXing.Net.Mobile.Forms;
using Pegasus.Griffin.Models;
using Pegasus.Griffin.Recursos;

namespace Pegasus.Griffin.ViewModels
{
    class QrViewModel : BaseViewModel
    {
        /// <summary>
        /// The 1-based page shown to the user; SeleccionarMatricula keeps it equal to index + 1.
        /// </summary>
        int _paginaActual = 1;

        public int PaginaActual
        {
            get { return _paginaActual; }
            set
            {
                _paginaActual = value;
                OnPropertyChanged(nameof(PaginaActual));
            }
        }

        /// <summary>
        /// Filled by InicializarDatos and null before that, so SeleccionarMatricula and both paging
        /// methods need initialization to have run.
        /// </summary>
        public List<Matricula> Matriculas;
        private Matricula matriculaSeleccionada;

        /// <summary>
        /// Each slot holds the QRView of the entry at the same position, or null when there are
        /// fewer entries; only the first five entries get a slot.
        /// </summary>
        public ZXingBarcodeImageView QRView1 { get; set; }
        public ZXingBarcodeImageView QRView2 { get; set; }
        public ZXingBarcodeImageView QRView3 { get; set; }
        public ZXingBarcodeImageView QRView4 { get; set; }
        public ZXingBarcodeImageView QRView5 { get; set; }

        private bool _qrView1Selected = false;
        private bool _qrView2Selected = false;
        private bool _qrView3Selected = false;
        private bool _qrView4Selected = false;
        private bool _qrView5Selected = false;

        /// <summary>
        /// The five selected flags are kept mutually exclusive: setting one to true sets the other
        /// four to false through their own setters. Those setters raise their own change notices
        /// but do not cascade, because they receive false. Setting a flag to false changes only
        /// that flag.
        /// </summary>
        public bool QRView1Selected
        {
            get => _qrView1Selected;
            set
            {
                _qrView1Selected = value;
                if (value)
                {
                    QRView2Selected = false;
                    QRView3Selected = false;
                    QRView4Selected = false;
                    QRView5Selected = false;
                }
                OnPropertyChanged(nameof(QRView1Selected));
            }
        }
        public bool QRView2Selected
        {
            get => _qrView2Selected;
            set
            {
                _qrView2Selected = value;
                if (value)
                {
                    QRView1Selected = false;
                    QRView3Selected = false;
                    QRView4Selected = false;
                    QRView5Selected = false;
                }
                OnPropertyChanged(nameof(QRView2Selected));
            }
        }
        public bool QRView3Selected
        {
            get => _qrView3Selected;
            set
            {
                _qrView3Selected = value;
                if (value)
                {
                    QRView1Selected = false;
                    QRView2Selected = false;
                    QRView4Selected = false;
                    QRView5Selected = false;
                }
                OnPropertyChanged(nameof(QRView3Selected));
            }
        }
        public bool QRView4Selected
        {
            get => _qrView4Selected;
            set
            {
                _qrView4Selected = value;
                if (value)
                {
                    QRView1Selected = false;
                    QRView2Selected = false;
                    QRView3Selected = false;
                    QRView5Selected = false;
                }
                OnPropertyChanged(nameof(QRView4Selected));
            }
        }
        public bool QRView5Selected
        {
            get => _qrView5Selected;
            set
            {
                _qrView5Selected = value;
                if (value)
                {
                    QRView1Selected = false;
                    QRView2Selected = false;
                    QRView3Selected = false;
                    QRView4Selected = false;
                }
                OnPropertyChanged(nameof(QRView5Selected));
            }
        }

        /// <summary>
        /// An empty string when no entry has been selected, for example when storage held no pairs.
        /// </summary>
        public string NumeroMatricula
        {
            get
            {
                if (matriculaSeleccionada != null)
                {
                    return matriculaSeleccionada.NumeroMatricula;
                }
                return "";
            }
        }

        #region Overrides

        public override async Task<ViewModelMessage> InicializarDatos()
        {
            var matriculas = new List<Matricula>();

            // Reads the keys QR0/Matricula0, QR1/Matricula1 and so on, and stops at the first
            // index where either value is null or empty. For example, if both keys exist for 0 and
            // 1 but QR2 is missing, two entries load and later keys are never read, even if they
            // exist.
            bool noMoreData = false;
            int i = 0;
            while (!noMoreData)
            {
                string qr = VariablesPersistentes.LeerString($"QR{i}");
                string matricula = VariablesPersistentes.LeerString($"Matricula{i}");
                if (!string.IsNullOrEmpty(qr) && !string.IsNullOrEmpty(matricula))
                {
                    // The loop index fills three of the constructor arguments, once as text; the
                    // other arguments are fixed values.
                    matriculas.Add(new Matricula(matricula, qr, i + "", i, i, false, 0, "", EEstadoMiembroEntidadAsociada.NoVerificado));
                }
                else
                {
                    noMoreData = true;
                }

                i++;
            }
            Matriculas = new List<Matricula>(matriculas);
            index = 0;
            // There is one page per entry. With no entries, Paginas is 0, every QR slot is null
            // and SeleccionarMatricula selects nothing.
            Paginas = Matriculas.Count;
            QRView1 = (Matriculas.Count >= 1 ? Matriculas[0].QRView : null);
            QRView2 = (Matriculas.Count >= 2 ? Matriculas[1].QRView : null);
            QRView3 = (Matriculas.Count >= 3 ? Matriculas[2].QRView : null);
            QRView4 = (Matriculas.Count >= 4 ? Matriculas[3].QRView : null);
            QRView5 = (Matriculas.Count >= 5 ? Matriculas[4].QRView : null);
            // This is set before SeleccionarMatricula, so the first view is flagged even when the
            // list is empty and no selection happens.
            QRView1Selected = true;
            SeleccionarMatricula();
            await Task.Delay(0);
            return ViewModelMessage.SuccessMessage();
        }

        #endregion

        /// <summary>
        /// Maps the zero-based index to the matching view flag; only indices 0 to 4 have a case,
        /// one per QR slot.
        /// </summary>
        void SeleccionarQR()
        {
            switch (index)
            {
                case 0:
                    QRView1Selected = true;
                    break;
                case 1:
                    QRView2Selected = true;
                    break;
                case 2:
                    QRView3Selected = true;
                    break;
                case 3:
                    QRView4Selected = true;
                    break;
                case 4:
                    QRView5Selected = true;
                    break;
            }
        }

        void SeleccionarMatricula()
        {
            // Ignores an index past the end, which also covers an empty list;
            // matriculaSeleccionada then keeps its earlier value.
            if (Matriculas.Count > index)
            {
                matriculaSeleccionada = Matriculas[index];
                PaginaActual = index + 1;
                SeleccionarQR();
                OnPropertyChanged(nameof(NumeroMatricula));
            }
        }

        /// <summary>
        /// Zero-based position in Matriculas of the selected entry; only InicializarDatos and the
        /// two paging methods change it.
        /// </summary>
        private int index = 0;

        private int _paginas = 0;

        public int Paginas
        {
            get { return _paginas; }
            set
            {
                _paginas = value;
                OnPropertyChanged(nameof(Paginas));
            }
        }

        /// <summary>
        /// Moves forward only while another entry exists; with three entries the index stops at 2,
        /// shown as page 3.
        /// </summary>
        public void PaginaSiguiente()
        {
            if (Matriculas.Count > (index + 1))
            {
                index += 1;
                SeleccionarMatricula();
            }
        }

        /// <summary>
        /// Stops at the first entry, so the index never goes below 0.
        /// </summary>
        public void PaginaAnterior()
        {
            if (index != 0)
            {
                index -= 1;
                SeleccionarMatricula();
            }
        }
    }
}
