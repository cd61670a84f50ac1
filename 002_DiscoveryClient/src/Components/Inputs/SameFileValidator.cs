/*
 * Flags fields of the edit context whose file name lists overlap. On any field change it clears
 * every message of its store and gathers the names returned by FileNamesSelector for each field in
 * FieldNames. It then adds ErrorMessage to both fields of the first overlapping pair found. Only
 * one pair is flagged per change, even when several pairs share files.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;

namespace Discovery.Client.Components.Inputs
{
    public class SameFileValidator<TModel> : FieldValidatorBase<TModel>
    {
        [Parameter]
        public List<string> FieldNames { get; set; }

        [Parameter]
        public Func<TModel, string, IEnumerable<string>> FileNamesSelector { get; set; }

        protected override void OnInitialized()
        {
            // Both required parameters are checked after base initialization, and each throws
            // InvalidOperationException when null.
            base.OnInitialized();

            if (FileNamesSelector == null)
            {
                throw new InvalidOperationException($"Vous devez fournir une fonction de récupération des noms de fichiers sur la propriété '{nameof(FileNamesSelector)}'.");
            }
            if (FieldNames == null)
            {
                throw new InvalidOperationException($"Vous devez renseigner la propriété '{nameof(FieldNames)}' avec les noms des champs à comparer.");
            }
        }

        protected override void ConnectEditContextEvents()
        {
            CurrentEditContext.OnFieldChanged += CurrentEditContext_OnFieldChanged;
        }

        protected override void DisconnectEditContextEvents()
        {
            CurrentEditContext.OnFieldChanged -= CurrentEditContext_OnFieldChanged;
        }

        private void CurrentEditContext_OnFieldChanged(object sender, FieldChangedEventArgs e)
        {
            // Clears the messages of every field in this store, not just the changed one, since
            // the whole set is recomputed below.
            MessageStore.Clear();

            var fileNamesList = new List<string[]>();
            var listFieldIdentifier = new List<FieldIdentifier>();

            foreach (var fieldName in FieldNames)
            {
                var fileNameField = CurrentEditContext.Field(fieldName);
                // A field equal to the default identifier is skipped. Its names take part in no
                // comparison, and the indexes of both lists stay aligned.
                if (fileNameField.Equals(default(FieldIdentifier))) continue;

                var fileNames = FileNamesSelector((TModel)fileNameField.Model, fieldName).ToArray();
                fileNamesList.Add(fileNames);

                listFieldIdentifier.Add(fileNameField);
            }

            var hasChanges = false;
            var firstKey = 0;
            var secondKey = 0;

            // For each i, the inner loop runs j from the last list down to i+1 and stops at the
            // first list sharing a name. For example, with lists [a], [b], [a] the pair i=0, j=2
            // is found, and fields 0 and 2 get the message.
            for (int i = 0; i < fileNamesList.Count; i++)
            {
                ///On compare donc on part de la fin
                int j = fileNamesList.Count - 1;
                while (j > i)
                {
                    if (fileNamesList[i].Any(a => fileNamesList[j].Contains(a)))
                    {
                        hasChanges = true;
                        firstKey = i;
                        secondKey = j;
                        break;
                    }
                    j--;
                }

                if (hasChanges) break;
            }

            if (hasChanges)
            {
                var previousField = listFieldIdentifier[firstKey];
                var currentField = listFieldIdentifier[secondKey];

                MessageStore.Add(previousField, ErrorMessage);
                MessageStore.Add(currentField, ErrorMessage);
            }

            // Announced either way, so messages of a pair that no longer shares a file go away.
            CurrentEditContext.NotifyValidationStateChanged();
        }
    }
}
