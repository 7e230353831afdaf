using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Markup;
using GalroVik.FW.Helper;

namespace GalroVik.RUI.Traductions
{
    /// <summary>
    /// Extension de la classe MarkupExtension qui permet de gérer la trduction automatique de texte
    /// </summary>
    [MarkupExtensionReturnType(typeof(string))]
    public sealed class TradExtension : MarkupExtension
    {
        #region Variables privées

        /// <summary>
        /// The target is held weakly, so a subscribed extension does not keep its element alive
        /// after the element is gone.
        /// </summary>
        private WeakReference refTargetObject;
        private object refTargetProperty;
        /// <summary>
        /// This is only non-null when the target was a shared template or condition object and not
        /// a DependencyObject. After that, every later DependencyObject target is added here
        /// instead of being subscribed again.
        /// </summary>
        private List<WeakReference> refTargetObjects; // dans le cas où le bindingTarget est un triggerCondition
        private string nomCle;
        private bool alive;
        #endregion
        #region Constructeurs

        /// <summary>
        /// Initializes a new instance of the <see cref="TradExtension"/> class.
        /// </summary>
        public TradExtension()
        {
            IsAlive = true;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TradExtension"/> class.
        /// </summary>
        /// <param name="resourceKey">Clef de la ressource.</param>
        public TradExtension(string resourceKey) : this()
        {
            ResourceKey = resourceKey;
        }

        #endregion

        #region Propriétés

        /// <summary>
        /// Obtient ou définit la clef de la ressource.
        /// </summary>
        /// <value></value>
        [ConstructorArgument("resourceKey")]
        public string ResourceKey { get => nomCle; set => nomCle = value; }

        #endregion
        #region Méthodes publiques

        /// <summary>
        /// Provide value.
        /// </summary>
        /// <param name="serviceProvider">The service provider.</param>
        /// <returns>the value</returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (serviceProvider != null)
            {
                // If there is no provider of the target, the text is still returned once, but it
                // will not be updated when the language changes.
                var targetProvider = serviceProvider.GetService(typeof(IProvideValueTarget)) as IProvideValueTarget; // récupérer la cible de liaison pour l'exécution de la recherche de ressource
                if (targetProvider != null)
                {
                    refTargetProperty = targetProvider.TargetProperty; // Mettre à jour la propriété cible

                    switch (refTargetProperty)
                    {
                        case DependencyProperty _: // si c'est une dependencyProperty
                            // When the target is not a DependencyObject, such as a setter or
                            // condition in a template, the extension can be applied to many
                            // objects later. So all of them are recorded in a list.
                            if (targetProvider.TargetObject is DependencyObject obj) // Sinon il arrive dans les cas où la dependency property a une valeur, mais aussi lors de la conception
                            {
                                var tmp = new WeakReference(targetProvider.TargetObject);
                                if (refTargetObjects != null)
                                    refTargetObjects.Add(tmp);
                                else
                                {
                                    refTargetObject = tmp;
                                    // Ajouter l'extension à la liste
                                    TraductionManager.Subscribe(this);                                    
                                }
                            }
                            else
                            {
                                refTargetObjects = new List<WeakReference>();
                                // Ajouter l'extension à la liste
                                TraductionManager.Subscribe(this);
                            }

                            break;

                        case PropertyInfo _: // Sinon si c'est une propertyInfo
                            // A CLR property target is stored weakly, just like a dependency
                            // property target.
                            refTargetObject = new WeakReference(targetProvider.TargetObject);
                            // Ajouter l'extension à la liste
                            TraductionManager.Subscribe(this);
                            break;
                    }

                }
            }

            // Obtenir la ressource spécifiée
            return GetResource (ResourceKey);
        }

        #endregion
        #region Méthodes internes

        /// <summary>
        /// This is called by TraductionManager after a culture change. It pushes the newly
        /// translated text to the recorded targets, or clears IsAlive so that the manager removes
        /// this extension.
        /// </summary>
        internal void UpdateTarget()
        {
            if (refTargetProperty != null)
            {
                if (refTargetProperty is DependencyProperty prop)
                {
                    if (refTargetObject != null)
                    {
                        // Once the single target has been collected, the extension marks itself
                        // dead, and the manager drops it after this pass.
                        if (!refTargetObject.IsAlive)
                        {
                            IsAlive = false;
                            return;
                        }

                        if (refTargetObject.Target is DependencyObject obj)
                            obj.SetValue(prop, GetResource(ResourceKey));
                    }
                    else if (refTargetObjects != null)
                    {
                        // Collected entries in the list are skipped but never removed, and the
                        // extension is never marked dead in this case.
                        foreach (var item in refTargetObjects)
                        {
                            if (item.Target is DependencyObject obj)
                                obj.SetValue(prop, GetResource(ResourceKey));
                        }
                    }
                    else
                    {
                        // If there is no target object and no list, there is nothing left to
                        // update.
                        IsAlive = false;
                        return;
                    }
                }
                else if (refTargetProperty is PropertyInfo info)
                {
                    // This assumes ProvideValue set refTargetObject for a PropertyInfo target,
                    // which its PropertyInfo branch always does.
                    if (!refTargetObject.IsAlive)
                    {
                        IsAlive = false;
                        return;
                    }

                    var target = refTargetObject.Target;
                    try
                    {
                        if (target != null)
                            info.SetValue(target, GetResource(ResourceKey), null);
                    }
                    catch (Exception ex)
                    {
                        // A setter that fails is written to the journal instead of being allowed
                        // to stop the update of the other extensions.
                        Journal.EcrireException(ex);
                    }

                }
            }
        }
        #endregion 
        /// <summary>
        /// This stays true until UpdateTarget finds that its target is gone.
        /// </summary>
        public bool IsAlive { get => alive; private set => alive = value; }

        /// <summary>
        /// Obtenir la ressource.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <returns></returns>
        private string GetResource(string text) => MyTranslation.FW.Traduction.GetRessource(text, Thread.CurrentThread.CurrentUICulture);
    }
}
