/*
 * A plain data holder for one tweet's status id, author screen name, text, image and media URLs,
 * and creation time.
 */
using System;

namespace Dalladex.Fentevik.Guide.PCL.Models
{
    public class Tweet
    {
        public ulong StatusId { get; set; }
        public string ScreenName { get; set; }
        public string Text { get; set; }
        public string ImageUrl { get; set; }
        public string MediaUrl { get; set; }
        public DateTime CreatedAt { get; set; }
    }
}
