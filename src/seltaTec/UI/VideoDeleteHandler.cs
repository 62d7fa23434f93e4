using System;

using mojoPortal.Business;
using mojoPortal.Business.WebHelpers;


namespace seltaTec.UI
{
    /// <summary>
    /// Loaded as a delete handler provider, so it keeps a public parameterless constructor.
    /// </summary>
    public class VideoDeleteHandler : ContentDeleteHandlerProvider
    {
        // ###############   DO NOT REMOVE OR RENAME THIS CONSTRUCTOR   #################
        /// <summary>
        /// This constructor is used for loading as a delete handler provider.
        /// </summary>
        public VideoDeleteHandler()
        {

        }

        /// <summary>
        /// This base class DeleteContent method should be overriden in descendant classes
        /// to implement deleting of content when a module is permanantly deleted.
        /// </summary>
        /// <param name="moduleId">An interger representation of the module</param>
        /// <param name="moduleGuid">A guid representation of the module</param>
        public override void DeleteContent(int moduleId, Guid moduleGuid)
        {
            ContentMetaRespository repository = new ContentMetaRespository();

            // Content metadata and friendly URLs are both keyed by the module Guid, so moduleId is
            // not needed to remove them.
            repository.DeleteByModule(moduleGuid);

            // The module Guid is passed where a page Guid is expected, so friendly URLs are
            // removed only if they were stored under the module's Guid.
            FriendlyUrl.DeleteByPageGuid(moduleGuid);
        }

    }
}
