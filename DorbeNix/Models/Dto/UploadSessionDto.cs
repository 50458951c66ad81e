using System;
using System.Collections.Generic;

namespace DorbeNix.Models.Dto
{
    /// <summary>
    /// An upload session of the uploader: one entry per expected file (the photos and
    /// DocCtrl.json), with the bytes it already holds.
    /// </summary>
    public class UploadSessionDto
    {
        public Guid Token { get; set; }

        public bool Expired { get; set; }

        public bool Complete { get; set; }

        public List<UploadFileDto> Files { get; set; }

        public class UploadFileDto
        {
            public string Name { get; set; }

            public bool Complete { get; set; }

            public long ExpectedSize { get; set; }

            public int ActualSize { get; set; }

            public long Remaining { get; set; }
        }
    }
}
