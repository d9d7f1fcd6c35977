using System;
using System.Diagnostics;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace StartTooler.ViewModels {
    /// <summary>
    /// Confirmation dialog for "comfortable organization": moving files
    /// into a date-stamped subfolder.
    ///
    /// <para><b>Diagnostics</b>: the confirm step writes an <c>[Organize]</c>
    /// trace line with its result or failure.</para>
    /// </summary>
    public partial class OrganizeDialogViewModel : ObservableObject {
        private readonly StackSelectionViewModel _owner;

        /// <param name="owner">
        /// The VM that moves the files. Injected so the dialog only
        /// orchestrates UI state; the actual file work is done by
        /// <see cref="StackSelectionViewModel.OrganizeAsync"/>.
        /// </param>
        public OrganizeDialogViewModel(StackSelectionViewModel owner) {
            _owner = owner ?? throw new ArgumentNullException(nameof(owner));
            // The generated setter ignores a value equal to the field's "stack", so
            // OnFolderNameChanged does not run here and the preview is raised explicitly below.
            FolderName = "stack";
            UpdatePreview();
        }

        /// <summary>
        /// Date-derived suffix shown to the user. Stays as a read-only
        /// derived property so the user can only type the prefix; the
        /// part after is owned by the app.
        /// </summary>
        public string FolderNameSuffix => $"_{DateTime.Now:yyyyMMdd}";

        /// <summary>
        /// Full final folder name as the user will see it: prefix +
        /// suffix. Used in the dialog's live preview so there's no
        /// surprise.
        /// </summary>
        public string FolderPreview => (FolderName ?? "stack") + FolderNameSuffix;


        /// <summary>
        /// FolderNameSuffix reads DateTime.Now on every get, so each notification re-reads the
        /// current date. Prefix "stack" previews as "stack_" plus eight date digits.
        /// </summary>
        private void UpdatePreview() {
            OnPropertyChanged(nameof(FolderNameSuffix));
            OnPropertyChanged(nameof(FolderPreview));
        }

        // ---- State ----------------------------------------------------

        /// <summary>
        /// User-typed prefix for the new subfolder name. The date suffix
        /// is appended automatically so the user can't deviate from the
        /// convention. Defaults to <c>"stack"</c>.
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(FolderNameSuffix))]
        [NotifyPropertyChangedFor(nameof(FolderPreview))]
        private string _folderName = "stack";

        partial void OnFolderNameChanged(string value) {
            UpdatePreview();
        }


        /// <summary>
        /// Status text shown in the dialog. Set when
        /// <see cref="ConfirmAsync"/> starts the move and again with its result.
        /// </summary>
        [ObservableProperty]
        private string? _moveSummary;

        /// <summary>True while the move is in flight.</summary>
        [ObservableProperty]
        private bool _isBusy;

        /// <summary>Error message of the most recent failed move.</summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(HasFailures))]
        private string? _failureList;

        /// <summary>True when the most recent move reported any failures.</summary>
        public bool HasFailures => !string.IsNullOrEmpty(FailureList);

        /// <summary>
        /// Request the dialog close. Parameter is the user's confirmation
        /// (true for OK, false for Cancel).
        /// </summary>
        public event EventHandler<bool>? CloseRequested;

        // ---- Commands -------------------------------------------------

        [RelayCommand]
        private async Task ConfirmAsync() {
            // Repeated confirms while a move runs, or after a successful one, return here.
            if (IsBusy) {
                return;
            }
            IsBusy = true;
            MoveSummary = "正在移动文件…";
            try {
                // Only the typed prefix is passed, with a null prefix falling back to "stack".
                var result = await _owner.OrganizeAsync(FolderName ?? "stack");
                MoveSummary = result;
                Trace.WriteLine("[Organize] Confirm: " + result);
                // Let the user see the result briefly before
                // tearing the dialog down.
                await Task.Delay(800);
                // IsBusy stays true on success, so the dialog remains locked until the host closes
                // it.
                CloseRequested?.Invoke(this, true);
            }
            catch (Exception ex) {
                MoveSummary = "移动失败：" + ex.Message;
                FailureList = ex.Message;
                // Cleared only on failure, so the user can edit the prefix and confirm again.
                // FailureList keeps the last error until another failure replaces it.
                IsBusy = false;
                Trace.WriteLine("[Organize] Confirm failed: " + ex.GetType().Name + ": " + ex.Message);
            }
        }

        [RelayCommand]
        private void Cancel() {
            CloseRequested?.Invoke(this, false);
        }
    }
}
