// Joins an editor's lines to the item look-ups of its page, the page methods that ASP.NET AJAX
// calls (a JSON POST to page/Method, the answer in d): typing a line's item fills its unit list with
// that item's units (ProcessRequest_item_id, then ProcessRequest_units); choosing its unit fills its
// price and shows the quantity available (ProcessRequest_qty). args are ProcessRequest_qty's other
// arguments; the editor's own currency, branch and document id fields take their place when it has them.
function item_lookup(page, args) {
    function call(method, data, done) {
        var x = new XMLHttpRequest();
        x.open('POST', page + '/' + method);
        x.setRequestHeader('Content-Type', 'application/json; charset=utf-8');
        x.onload = function () { if (x.status == 200) done(JSON.parse(x.responseText).d); };
        x.send(JSON.stringify(data));
    }
    function field(id) { return document.querySelector('[name$="$' + id + '"]'); }
    document.addEventListener('change', function (e) {
        var m = /^(.*\$b[^$]+\$)(item_id|unit_id)$/.exec(e.target.name || '');
        if (!m) return;
        function cell(name) { return document.getElementsByName(m[1] + name)[0]; }
        var unit = cell('unit_id');
        call('ProcessRequest_item_id', { item_name_: cell('item_id').value }, function (item) {
            if (!item) return;
            if (m[2] == 'item_id') {
                call('ProcessRequest_units', { item_id_: +item[0] }, function (units) {
                    var chosen = unit.value;
                    unit.options.length = 0;
                    unit.add(new Option('', ''));
                    units.forEach(function (u) { unit.add(new Option(u.name, u.name)); });
                    unit.value = chosen;
                });
                return;
            }
            if (!unit.value) return;
            var a = JSON.parse(JSON.stringify(args)), curr = field('curr'), branch = field('br_name');
            a.item_id_ = item[0];
            a.unit_name_ = unit.value;
            a.is_back_ = false;
            if (curr && curr.selectedIndex >= 0) a.curr_name_ = curr.options[curr.selectedIndex].text;
            if (branch && branch.value) a.branch_id_ = branch.value;
            if ('b_tr_id' in a) a.b_tr_id = field('tr_id').value;
            call('ProcessRequest_qty', a, function (d) {
                var price = cell('item_price'), available = price.nextElementSibling;
                price.value = d[0];
                if (!available || available.className != 'available') {
                    available = document.createElement('span');
                    available.className = 'available';
                    price.parentNode.insertBefore(available, price.nextSibling);
                }
                available.textContent = 'الكمية المتاحة : ' + d[1];
            });
        });
    });
}
