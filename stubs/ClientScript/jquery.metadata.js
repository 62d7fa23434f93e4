// Stand-in for the jQuery metadata plug-in: $(el).metadata() reads the {key: value, ...}
// object written in the element's class attribute.
(function ($) {
  $.fn.metadata = function () {
    var match = /\{.*\}/.exec(this.attr('class') || '');
    return match ? new Function('return ' + match[0])() : {};
  };
})(jQuery);
